/*
 * Covers the profile page: signing in and out, staying signed in across a new start through the
 * stored refresh token, and the intro-video reset. After the reset, the next start goes to the
 * progress page, and the donations command opens its page.
 */
using MimeTor.PageModels;
using Xunit;

namespace MimeTor.Tests
{
    public class SignInTests : AppTest
    {
        [Fact]
        public void SignsInAndOutOnTheProfilePage()
        {
            Start();
            var profile = Phone.Do("tap [ic_user]");
            Assert.Contains("Version 1.0.0 (build 1)", profile);
            Assert.DoesNotContain("Sign Out", profile);

            Phone.Do("tap Sign In");
            // Sign-in finishes after the tap, so the test waits for Sign Out to appear along with
            // the member's name.
            var signedIn = Phone.WaitFor("Sign Out");
            Assert.Contains("Jonah Fieldstone", signedIn);
            Assert.Contains("Sign Out", signedIn);

            var signedOut = Phone.Do("tap Sign Out");
            Assert.DoesNotContain("Jonah Fieldstone", signedOut);
            Assert.Contains("Sign In", signedOut);
        }

        [Fact]
        public void TheStoredRefreshTokenSignsTheMemberInOnANewStart()
        {
            Start();
            Phone.Do("tap [ic_user]");
            Phone.Do("tap Sign In");
            Phone.WaitFor("Sign Out");

            // A second Start launches a new App on the same phone and data, so the stored token
            // must restore the member's name without a tap on Sign In.
            Start();
            Phone.Do("tap [ic_user]");
            Assert.Contains("Jonah Fieldstone", Phone.WaitFor("Jonah Fieldstone"));
        }

        [Fact]
        public void ResettingTheIntroVideoSendsTheNextStartToTheProgressPageAndDonationsOpen()
        {
            Start();
            var profile = Resolve<ProfilePageModel>();
            profile.ResetIntroVideoCommand.Execute(null);
            Assert.Equal("Reset!", profile.VideoResetButtonText);
            // With toMainPage false, Start returns the first screen, which after the reset must be
            // the progress page.
            Assert.StartsWith("== ProgressView", Start(toMainPage: false));

            profile.OpenDonationsPageCommand.Execute(null);
            Assert.Contains("open https://donations.example/en/Account/Donation", Printed.ToString());
        }
    }
}
