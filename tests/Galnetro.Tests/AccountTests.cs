using Xunit;

namespace Galnetro.Tests
{
    /// <summary>
    /// The "phone" collection, defined with PhoneCollection, hands every class in it the same
    /// ApiServer instance, and xUnit runs those classes one after another rather than in parallel.
    /// </summary>
    [Collection("phone")]
    public class AccountTests
    {
        private readonly ApiServer _server;

        public AccountTests(ApiServer server)
        {
            _server = server;
        }

        [Fact]
        public void SignIn_WrongPasswordShowsServerMessageAndStays()
        {
            using var phone = new Phone(_server);
            // The "screen" step after dismissing the alert produces the "> screen\n=== LoginPage"
            // mark, which shows the app stayed on the login page after the failed try; the second
            // attempt then reaches the station list.
            var screen = phone.Run(Steps.Onboarding.Then("tap Log in", "type Email anna@example.com", "type Password wrong",
                "tap Log in", "wait incorrect", "answer OK", "screen", "type Password Secret123", "tap Log in", "wait GuestStationListPage"));

            Steps.InOrder(screen, "alert: Error | The user name or password is incorrect.", "> screen\n=== LoginPage",
                "=== GuestStationListPage");
        }

        [Fact]
        public void Anonymous_AfterConfirmSignsInWithTheDevice_AgainAfterLogoutAndAtNextStart()
        {
            using var phone = new Phone(_server);
            // Steps.Anonymous runs twice: once after onboarding and again after logging out. The
            // transcript must therefore show the station list after the "tap Log out" mark as well
            // as before it.
            Steps.InOrder(phone.Run(Steps.Onboarding.Then(Steps.Anonymous)
                    .Then("tap icon_user_white", "wait UserSettingsPage", "tap Log out", "wait LoginPage").Then(Steps.Anonymous)),
                "button: Continue without account (disabled)", "check: [x]", "=== GuestStationListPage", "> tap Log out\n=== LoginPage",
                "=== GuestStationListPage");

            // A second Run with no sign-in steps at all must still reach the station list, so the
            // anonymous sign-in is repeated when the app starts again.
            Assert.Contains("=== GuestStationListPage", phone.Run("wait GuestStationListPage"));
        }

        [Fact]
        public void Register_AnonymousUserGetsAnAccountWithName()
        {
            using var phone = new Phone(_server);
            var email = Steps.NewEmail();
            // The first Register attempt uses a confirmation that differs from the password and
            // must be refused. After the confirmation is corrected, registration leads to
            // LoginPage with the new e-mail already filled in (asserted below), so only the
            // password is typed.
            var screen = phone.Run(Steps.Onboarding.Then(Steps.Anonymous).Then("tap icon_user_white", "wait UserSettingsPage",
                "tap Register", "type Name Eva Maier", "type Email " + email, "type Password Abc12345", "type Confirm password Abc99999",
                "tap Register", "wait do not match", "answer OK", "type Confirm password Abc12345", "tap Register",
                "wait Registration successful", "answer OK", "wait LoginPage", "type Password Abc12345", "tap Log in",
                "wait GuestStationListPage", "tap icon_user_white", "wait UserSettingsPage"));

            Steps.InOrder(screen, "=== UserSettingsPage\nimage: icon_back\nbutton: Register",
                "alert: Error | The password and confirmation password do not match.", "alert: Info | Registration successful.",
                "=== LoginPage\nimage: icon_back\nentry: Email = " + email,
                "=== UserSettingsPage\nimage: icon_back\nlabel: Change user data\nentry: First name = Eva\nentry: Last name = Maier");
            // The Register button of the anonymous settings page appears earlier in the
            // transcript, so only the text from the last UserSettingsPage is checked. If that mark
            // is missing, LastIndexOf gives -1 and Substring throws, failing the test.
            Assert.DoesNotContain("button: Register", screen.Substring(screen.LastIndexOf("=== UserSettingsPage")));
        }

        [Fact]
        public void ForgotPassword_ShowsServersAnswerForUnknownAndKnownEmail()
        {
            using var phone = new Phone(_server);
            var screen = phone.Run(Steps.Onboarding.Then("tap Log in", "tap Forgot password?", "wait ForgotPasswordPage",
                "type Email nobody@example.com", "tap Reset password", "wait alert", "answer OK",
                "type Email anna@example.com", "tap Reset password", "wait alert", "answer OK"));

            Steps.InOrder(screen, "alert: Error | No account is registered for the e-mail address nobody@example.com.",
                "alert: Request sent | Please check your email.");
        }

        [Fact]
        public void Settings_NameAndPhoneAreKeptByTheServer()
        {
            using var phone = new Phone(_server);
            phone.Run(Steps.Onboarding.Then(Steps.SignUp(Steps.NewEmail())).Then("tap icon_user_white", "wait UserSettingsPage",
                "type First name Max", "type Last name Muster", "type Phone 0664 111", "wait have been saved", "answer OK"));

            // A fresh start on the same data folder must show the name and phone typed in the
            // first run.
            var later = phone.Run("wait GuestStationListPage", "tap icon_user_white", "wait UserSettingsPage");
            Assert.Contains("entry: First name = Max\nentry: Last name = Muster\nentry: Phone = 0664 111", later);
            Assert.DoesNotContain("Test environment", later);
        }

        [Fact]
        public void Settings_AccountSignedInAfterAnonymousLogoutIsNotAnonymous()
        {
            using var phone = new Phone(_server);
            var screen = phone.Run(Steps.Onboarding.Then(Steps.Anonymous).Then("tap icon_user_white", "wait UserSettingsPage",
                "tap Log out", "wait LoginPage").Then(Steps.SignIn("anna@example.com", "Secret123")).Then("tap icon_user_white", "wait First name"));

            // As in the Register test, only the last settings page is checked, because the
            // anonymous one before the logout does show Register.
            Assert.DoesNotContain("button: Register", screen.Substring(screen.LastIndexOf("=== UserSettingsPage")));
        }

        [Fact]
        public void Settings_ChangedPasswordSignsInNextTime_LogoutEndsAutoSignIn()
        {
            using var phone = new Phone(_server);
            var email = Steps.NewEmail();
            // The retry types only the current password and the confirmation, so the New password
            // field must still hold Xyz12345 from the refused attempt.
            Steps.InOrder(phone.Run(Steps.Onboarding.Then(Steps.SignUp(email)).Then("tap icon_user_white", "wait UserSettingsPage",
                    "type Current password Wrong123", "type New password Xyz12345", "type Confirm new password Xyz12345",
                    "wait alert", "answer OK", "type Current password Abc12345", "type Confirm new password Xyz12345",
                    "wait alert", "answer OK")),
                "alert: Error | The current password is incorrect.", "alert: Info | Your password has been changed.");

            Steps.InOrder(phone.Run("wait GuestStationListPage", "tap icon_user_white", "wait UserSettingsPage", "tap Log out",
                "wait LoginPage"), "=== GuestStationListPage", "> tap Log out\n=== LoginPage");

            // After the logout, the app is started again and left alone for two seconds; "screen"
            // must still show LoginPage, proving there was no automatic sign-in. Only then does
            // the changed password sign in.
            Steps.InOrder(phone.Run(new[] { "wait LoginPage", "sleep 2000", "screen" }.Then(Steps.SignIn(email, "Xyz12345"))),
                "> screen\n=== LoginPage", "=== GuestStationListPage");
        }

        [Fact]
        public void Settings_BetaTesterSwitchesToTestEnvironmentAndIsLoggedOut()
        {
            using var phone = new Phone(_server);
            phone.Settings["GALNETRO_API_STAGING_URL"] = "http://127.0.0.1:1/";
            var screen = phone.Run(Steps.Onboarding.Then(Steps.SignIn("ben@example.com", "Secret123")).Then("tap icon_user_white",
                "wait UserSettingsPage", "check Test environment", "answer Yes", "wait LoginPage", "type Password Secret123",
                "tap Log in", "wait alert"));

            // The transcript is cut at the confirmation of the switch, so the station list reached
            // earlier by the normal sign-in does not count.
            var after = screen.Substring(screen.IndexOf("> answer Yes"));
            Steps.InOrder(after, "=== LoginPage", "label: 🚀", "alert: Error |", "127.0.0.1:1");
            Assert.DoesNotContain("GuestStationListPage", after);
        }
    }
}
