/*
 * Drives the app on a Phone through scripted text steps against a shared ApiServer, then checks
 * the transcript that Phone.Run returns. Steps holds reusable step arrays and the InOrder check.
 * The tests expect the transcript to show "=== Page" for each page reached and "> step" for each
 * step. One Phone keeps its state across Run calls, so a later call continues where the previous
 * one left off.
 */
using System;
using System.Linq;
using Xunit;

namespace Galnetro.Tests
{
    /// <summary>Steps and checks shared by the start and account tests.</summary>
    static class Steps
    {
        /// <summary>
        /// Three Continue taps and Let's start pass the four onboarding pages, which ends on the
        /// login page.
        /// </summary>
        public static readonly string[] Onboarding =
            { "wait OnboardingPage1", "tap Continue", "tap Continue", "tap Continue", "tap Let's start", "wait LoginPage" };

        /// <summary>
        /// The button is tapped twice: the first tap opens the confirmation question that is
        /// checked, and the second tap answers it.
        /// </summary>
        public static readonly string[] Anonymous =
        {
            "tap Continue without account", "check Do you want to continue without an account?",
            "tap Continue without account", "wait GuestStationListPage"
        };

        public static string[] SignIn(string email, string password) =>
            new[] { "tap Log in", "type Email " + email, "type Password " + password, "tap Log in", "wait GuestStationListPage" };

        /// <summary>Registers a new account from the login page and signs in with it.</summary>
        public static string[] SignUp(string email) => new[]
        {
            "tap Register", "type Email " + email, "type Password Abc12345", "type Confirm password Abc12345", "tap Register",
            "wait Registration successful", "answer OK", "tap Log in", "type Password Abc12345", "tap Log in", "wait GuestStationListPage"
        };

        /// <summary>
        /// Builds a new array and leaves the shared static arrays unchanged, so they can be reused
        /// by every test.
        /// </summary>
        public static string[] Then(this string[] steps, params string[] more) => steps.Concat(more).ToArray();

        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each call yields a different
        /// address.
        /// </summary>
        public static string NewEmail() => $"u{Guid.NewGuid():N}@example.com";

        /// <summary>
        /// Each part is searched for from the end of the previous match, so the parts must appear
        /// in the given order without overlapping. For example, a match of "=== LoginPage" at index
        /// 100 (13 characters) starts the next search at index 113.
        /// </summary>
        public static void InOrder(string screen, params string[] parts)
        {
            var at = 0;
            foreach (var part in parts)
            {
                var found = screen.IndexOf(part, at, StringComparison.Ordinal);
                Assert.True(found >= 0, $"not shown (in this order): {part}\n{screen}");
                at = found + part.Length;
            }
        }
    }

    /// <summary>
    /// xUnit runs test classes in the same collection one after another, not in parallel.
    /// </summary>
    [Collection("phone")]
    public class StartTests
    {
        private readonly ApiServer _server;

        public StartTests(ApiServer server)
        {
            _server = server;
        }

        [Fact]
        public void Start_FirstShowsOnboardingThenLogin_LaterSignsInByItself()
        {
            using var phone = new Phone(_server);
            Steps.InOrder(phone.Run(Steps.Onboarding),
                "=== OnboardingPage1", "=== OnboardingPage2", "=== OnboardingPage3", "=== OnboardingPage4", "=== LoginPage");

            // The second run on the same phone must start at the login page without onboarding.
            var second = phone.Run(new[] { "wait LoginPage" }.Then(Steps.SignIn("anna@example.com", "Secret123")));
            Assert.DoesNotContain("OnboardingPage", second);
            Steps.InOrder(second, "=== LoginPage", "=== GuestStationListPage");

            // Only waiting, with no sign-in steps, must reach the station list, so the sign-in
            // from the previous run is kept.
            Assert.Contains("=== GuestStationListPage", phone.Run("wait GuestStationListPage"));
        }

        [Fact]
        public void BackKey_GoesBackExceptOnTheStationList()
        {
            using var phone = new Phone(_server);
            var screen = phone.Run(Steps.Onboarding.Then("tap Register", "wait RegistrationPage", "back", "wait LoginPage")
                .Then(Steps.Anonymous).Then("back", "screen", "tap icon_user_white", "wait UserSettingsPage", "back", "wait GuestStationListPage"));

            // Each "> back\n" prefix requires the page to follow the back step directly, and on
            // the station list the page stays the same after back.
            Steps.InOrder(screen, "=== RegistrationPage", "> back\n=== LoginPage", "=== GuestStationListPage",
                "> back\n> screen\n=== GuestStationListPage", "=== UserSettingsPage", "> back\n=== GuestStationListPage");
        }
    }
}
