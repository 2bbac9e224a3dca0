/*
 * Tests push handling. Signing in must register the device's token with the server, which one test
 * checks by querying the server directly over HTTP with a password-grant token. Warnings arrive
 * through "push" commands whose tag is a comma-separated list of Key:Value pairs: a name, a
 * RegistrationId or Hash identifying the station, and a warning period. They must be stored, shown
 * on the list, and shown on a station page only when its scanned code matches. Denied
 * notifications must be reported once, with the app settings opened.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using Xunit;

namespace Galnetro.Tests
{
    [Collection("phone")]
    public class PushTests
    {
        const string Legacy = "http://127.0.0.1:5080/guest?scope=Sofa1GuestRegistration&sid=5b0f6c1e-2a47-4d8e-9c3b-7e1a2f4d6c80&tid=3";
        const string Hash = "http://127.0.0.1:5080/guest?hash=Hk7Rq2Zt9WmX";
        const string Period = ",WarningStart:2026-12-18 10:30:00,WarningEnd:2026-12-18 12:00:00";
        /// <summary>
        /// RegistrationId equals the sid in Legacy, and Hash in HafenTag equals the hash in Hash;
        /// these pairs decide which station page shows a warning.
        /// </summary>
        const string SoleTag = "push Name:Trattoria Sole,RegistrationId:5b0f6c1e-2a47-4d8e-9c3b-7e1a2f4d6c80" + Period;
        const string HafenTag = "push Name:Café Hafenblick,Hash:Hk7Rq2Zt9WmX" + Period;
        const string AllClear = "There is no COVID-19 warning for you.";
        const string Disabled = "Notifications are turned off.";
        const string Page = "=== GuestStationPage";

        /// <summary>
        /// Written in full because, inside this class, the simple name Steps refers to the static
        /// method below, not to the Steps class.
        /// </summary>
        static readonly string[] SignIn = Galnetro.Tests.Steps.Onboarding
            .Then(Galnetro.Tests.Steps.SignIn("anna@example.com", "Secret123")).Then("sleep 1000");

        readonly ApiServer _server;

        public PushTests(ApiServer server)
        {
            _server = server;
        }

        static string[] Steps(params string[] more) => SignIn.Concat(more).ToArray();

        /// <summary>
        /// Unlike After in CheckInTests, this cuts at the last occurrence, so a mark shown several
        /// times is checked only in its final screen.
        /// </summary>
        static string After(string screen, string mark) => screen.Substring(screen.LastIndexOf(mark));

        [Fact]
        public void SignInRegistersThePushTokenWithTheServer()
        {
            using var phone = new Phone(_server);
            var screen = phone.Run(SignIn);
            Assert.DoesNotContain(Disabled, screen);

            using var http = new HttpClient { BaseAddress = new System.Uri(_server.Url) };
            // Signs in as the same account with a password grant to read back the devices the
            // server holds for it.
            var login = http.PostAsync("Token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "password", ["username"] = "anna@example.com", ["password"] = "Secret123",
            })).Result.Content.ReadAsStringAsync().Result;
            var token = JsonDocument.Parse(login).RootElement.GetProperty("access_token").GetString();
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var devices = http.GetStringAsync("api/App/PushDevices").Result;

            // The app's push token is read from its data folder, and the server's device list must
            // contain that token in exactly this JSON form, with the fields in this order.
            var pushToken = File.ReadAllText(Path.Combine(phone.DataDir, "firebase", "instance_id_token"));
            Assert.Contains($"{{\"DeviceId\":\"{pushToken}\",\"DeviceType\":2,\"AppType\":1}}", devices);
        }

        [Fact]
        public void WarningIsStoredAndShownOnTheListAndTheMatchingStation()
        {
            using var phone = new Phone(_server);
            var screen = phone.Run(Steps(SoleTag, "screen"));
            // The date part is matched by \S+, so only the times of the warning period are fixed.
            Assert.Matches(@"reported at Trattoria Sole between \S+ 10:30 and \S+ 12:00", After(screen, "> screen"));

            screen = phone.Run("wait GuestStationListPage", "tap Check in", "scan " + Legacy, "wait GuestStationPage");
            // The second run starts the app again; the part before "tap Check in" is the list
            // right after start, which must still show the stored warning.
            Assert.Contains("reported at Trattoria Sole", screen.Substring(0, screen.IndexOf("> tap Check in")));
            Assert.Contains("reported at Trattoria Sole", After(screen, Page));
            Assert.DoesNotContain(AllClear, screen);
        }

        [Theory]
        [InlineData(HafenTag, Hash, "reported at Café Hafenblick")]
        [InlineData(HafenTag, Legacy, AllClear)]
        [InlineData(SoleTag, Hash, AllClear)]
        public void StationPageShowsOnlyItsOwnWarning(string tag, string code, string expected)
        {
            using var phone = new Phone(_server);
            var screen = phone.Run(Steps(tag, "tap Check in", "scan " + code, "wait GuestStationPage"));
            Assert.Contains(expected, After(screen, Page));
        }

        [Fact]
        public void UnreadableTagIsDroppedAndTheStoredWarningStays()
        {
            using var phone = new Phone(_server);
            // The second tag names no RegistrationId or Hash and no period; the stored Sole
            // warning must stay after it.
            var screen = phone.Run(Steps(SoleTag, "push Name:Other Place,StationId:x", "sleep 500", "screen"));
            Assert.Contains("reported at Trattoria Sole", After(screen, "> screen"));
            Assert.DoesNotContain("Other Place between", screen);
        }

        [Fact]
        public void DeniedNotificationsAreReportedOnceAndOpenTheSettings()
        {
            using var phone = new Phone(_server);
            phone.Settings["GALNETRO_NOTIFICATIONS"] = "denied";
            var screen = phone.Run(Steps("wait turned off", "answer OK", "tap icon_user_white", "wait UserSettingsPage",
                "back", "wait GuestStationListPage", "sleep 1000"));
            Assert.Contains("alert: Info | " + Disabled, screen);
            // Two parts after the split mean the settings were opened exactly once, even though
            // the list is shown again after returning from the settings page.
            Assert.Equal(2, screen.Split("[settings] app settings opened").Length);
            Assert.DoesNotContain(Disabled, After(screen, "> answer OK"));

            // A later start on the same data folder must neither report the denial again nor open
            // the settings.
            screen = phone.Run("wait GuestStationListPage", "sleep 1000");
            Assert.DoesNotContain(Disabled, screen);
            Assert.DoesNotContain("[settings]", screen);
        }
    }
}
