/*
 * Tests guest check-in by scanning QR codes given as URLs. The codes come in two forms: a scope,
 * sid and tid query, and a hash query. SignedIn prefixes onboarding and sign-in, Scan opens the
 * scanner from the station list and waits for the form, and After cuts the transcript at the echo
 * of a command. Tests cover scan outcomes, required fields, remembered details, a check-in the
 * server refuses, showing and checking out a stored check-in, and the menu.
 */
using System;
using System.Linq;
using Xunit;

namespace Galnetro.Tests
{
    [Collection("phone")]
    public class CheckInTests
    {
        const string Sole = "http://127.0.0.1:5080/guest?scope=Sofa1GuestRegistration&sid=5b0f6c1e-2a47-4d8e-9c3b-7e1a2f4d6c80&tid=3";
        const string Hafenblick = "http://127.0.0.1:5080/guest?hash=Hk7Rq2Zt9WmX";
        const string Lindenhof = "http://127.0.0.1:5080/guest?scope=Sofa1GuestRegistration&sid=c4a19e5d-3f28-47b6-a0d1-6e8b2c5f7a13&tid=1";
        /// <summary>
        /// The same sid as Sole with tid 99, which the server answers with a "does not exist"
        /// error.
        /// </summary>
        const string SoleTable99 = "http://127.0.0.1:5080/guest?scope=Sofa1GuestRegistration&sid=5b0f6c1e-2a47-4d8e-9c3b-7e1a2f4d6c80&tid=99";
        const string SolePrivacy = "check I agree that Sole Gastro GmbH stores my details for Trattoria Sole.";

        private readonly ApiServer _server;

        public CheckInTests(ApiServer server)
        {
            _server = server;
        }

        static string[] SignedIn(params string[] steps) =>
            Steps.Onboarding.Then(Steps.SignIn("anna@example.com", "Secret123")).Then(steps);

        /// <summary>
        /// Scan starts with "wait GuestStationListPage", so it fits both right after sign-in and at
        /// the start of a later Run on the same phone. It ends once the form's "Remember my
        /// details" text is shown.
        /// </summary>
        static string[] Scan(string code, params string[] steps) =>
            new[] { "wait GuestStationListPage", "tap Check in", "scan " + code, "wait Remember my details" }.Concat(steps).ToArray();

        /// <summary>
        /// The cut starts at the first echo of the command, compared ordinally. If the command was
        /// never echoed, IndexOf gives -1 and Substring throws.
        /// </summary>
        static string After(string screen, string command) => screen.Substring(screen.IndexOf("> " + command, StringComparison.Ordinal));

        /// <summary>
        /// When camera is not null, it is passed as GALNETRO_CAMERA through Phone.Settings. The
        /// "denied" row only sleeps, because the alert must appear without any scan.
        /// </summary>
        [Theory]
        [InlineData(null, "scan " + Sole, "label: Trattoria Sole")]
        [InlineData(null, "scan " + Hafenblick, "entry: Email * = \ncheck: [ ] Remember my details")]
        [InlineData(null, "scan Table 7", "alert: Error | This QR code is not supported.")]
        [InlineData(null, "scan " + Lindenhof, "alert: Error | This place is not active at the moment.")]
        [InlineData(null, "back", "> back\n=== GuestStationListPage")]
        [InlineData("denied", "sleep 1", "alert: Error | The app needs access to the camera to scan QR codes.")]
        public void ScanQrCode_OpensStationOrSaysWhyNot(string camera, string step, string expected)
        {
            using var phone = new Phone(_server);
            if (camera != null)
                phone.Settings["GALNETRO_CAMERA"] = camera;
            // Waits for the last line of the expected text. For the Hafenblick row that is "check:
            // [ ] Remember my details", the line after the empty Email entry.
            var screen = After(phone.Run(SignedIn("tap Check in", step, "wait " + expected.Split('\n').Last(), "wait alert: 1")), "tap Check in");
            Assert.Contains(expected, screen);
            // When a page is expected, no alert at all may follow the tap; the leading newline
            // matches only alerts that start a line.
            if (!expected.StartsWith("alert:"))
                Assert.DoesNotContain("\nalert:", screen);
        }

        [Fact]
        public void CheckIn_ChecksRequiredFieldsConfirmsAndRemembersDetails()
        {
            using var phone = new Phone(_server);
            var first = phone.Run(SignedIn(Scan(Sole, "tap +", "tap +", "tap -", "type First name * Anna", "type Last name * Berg",
                "type Phone * 0660 1234567", SolePrivacy, "check Remember my details", "tap Check in", "wait alert:", "answer OK",
                "type Names of the other guests * Ben", "tap Check in", "wait alert: Check in", "answer OK")));
            // Two taps on + and one on - must leave the guest count label at 2.
            Assert.Contains("label: 2\n", After(first, "tap -"));
            // two guests make the other guests' names required: asked for, nothing sent
            Assert.Contains("alert: Info | Please fill in all required fields.", first);
            Assert.DoesNotContain("alert: Error", first);
            Assert.Contains("alert: Check in | You are checked in at Trattoria Sole.", first);

            // A second app start on the same data folder. The form must show the phone number
            // remembered from the first run, and this run changes the Remember my details box,
            // after which the third scan at 444 shows an empty Phone field.
            var second = phone.Run(Scan(Sole, "check Remember my details", SolePrivacy, "tap Check in", "wait alert: Check in", "answer OK"));
            Assert.Contains("entry: Phone * = 0660 1234567", second);
            Assert.Contains("alert: Check in | You are checked in at Trattoria Sole.", second);

            Assert.Contains("entry: Phone * = \n", phone.Run(Scan(Sole)));

            // a check-in the server refuses keeps the form and the stored check-in
            var refused = After(phone.Run(Scan(SoleTable99, "type First name * Anna", "type Last name * Berg", "type Phone * 0660 1234567",
                SolePrivacy, "tap Check in", "wait alert:", "answer OK", "sleep 500", "back", "wait GuestStationListPage")), "tap Check in");
            Steps.InOrder(refused, "alert: Error | Table 99 does not exist at Trattoria Sole.", "> answer OK\n=== GuestStationPage",
                "button: Cancel", "label: You are checked in at Trattoria Sole.");
            // Splitting on "\nalert:" gives two parts, so exactly one alert appears after the tap:
            // the refusal.
            Assert.Equal(2, refused.Split("\nalert:").Length);
        }

        /// <summary>
        /// Each fill string is split at ';' into steps. The Hafenblick form needs only an e-mail
        /// and its own consent box.
        /// </summary>
        [Theory]
        [InlineData(Sole, "Trattoria Sole", "type First name * Anna;type Last name * Berg;type Phone * 0660 1234567;" + SolePrivacy)]
        [InlineData(Hafenblick, "Café Hafenblick", "type Email * anna@example.com;check I agree that Hafenblick KG stores my details for Café Hafenblick.")]
        public void StoredCheckIn_IsShownReopenedAndCheckedOut(string code, string name, string fill)
        {
            using var phone = new Phone(_server);
            // The check-in is made in one run; the next Run starts the app again and must still
            // find it.
            phone.Run(SignedIn(Scan(code, fill.Split(';').Concat(new[] { "tap Check in", "wait alert: Check in", "answer OK" }).ToArray())));

            var screen = phone.Run("wait GuestStationListPage", "tap Show", "wait Check out", "tap Check out", "wait alert:", "answer OK", "wait GuestStationListPage");
            Assert.Contains($"label: You are checked in at {name}.\nbutton: Show", screen);
            Assert.Contains($"label: {name}", After(screen, "tap Show"));
            Assert.Contains($"alert: Check out | You are checked out from {name}.", screen);
            // the server knew the check-in
            Assert.DoesNotContain("alert: Error", screen);
            Assert.Contains("label: You are not checked in at any restaurant.", After(screen, "answer OK"));
        }

        [Theory]
        [InlineData(Sole, "pdf: 2 pages")]
        [InlineData(Hafenblick, "alert:  | No menu available.")]
        public void Menu_ShowsPdfOrSaysThereIsNone(string code, string expected)
        {
            using var phone = new Phone(_server);
            // After the menu and back, a non-supported code is scanned from the station page to
            // check that scanning still answers there.
            var screen = phone.Run(SignedIn(Scan(code, "tap Cancel", "answer Yes", "tap Menu", "wait " + expected, "back", "wait GuestStationPage",
                "tap Check in", "scan Table 7", "wait alert:")));
            Assert.Contains(expected, After(screen, "tap Menu"));
            Assert.Contains("=== GuestStationPage", After(screen, "back"));
            // back from the menu, the station page still hears its scanner
            Assert.Contains("alert: Error | This QR code is not supported.", After(screen, "scan Table 7"));
        }
    }
}
