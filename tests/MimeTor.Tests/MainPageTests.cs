/*
 * Checks the main page and the notices page. Upcoming and previous services must split around the
 * Previous Services heading. Pulling, resuming or a later sync must bring in services and notices
 * from the content storage. A failed refresh must leave the stored list in place, and taps and
 * footer links must lead to their pages.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MimeTor.PageModels;
using MimeTor.Services;
using Xamarin.Forms;
using Xunit;

namespace MimeTor.Tests
{
    public class MainPageTests : AppTest
    {
        [Fact]
        public void ListsUpcomingServicesWithTheCountdownAndPreviousServicesBelow()
        {
            var lines = Lines(Start()).ToList();
            // Upcoming services must stand above the heading and previous ones below it, and an
            // upcoming service must not appear again among the previous ones.
            var previous = lines.IndexOf("Previous Services");
            Assert.InRange(lines.IndexOf("Silent Prayer"), 0, previous);
            Assert.InRange(lines.IndexOf("Seed Time And Harvest"), 0, previous);
            Assert.True(lines.IndexOf("The Gate Of The Vineyard") > previous);
            Assert.DoesNotContain("Seed Time And Harvest", lines.Skip(previous));
            Assert.Contains("Countdown to", lines);
            Assert.Contains("Click Here To Register", lines);
        }

        [Fact]
        public void PullToRefreshAddsAndUpdatesServicesFromTheContentStorage()
        {
            // The new service exists only in the content storage, so it is absent until a pull.
            Assert.DoesNotContain("The Well Beside The Road", Start());

            Phone.Do("pull");
            var refreshed = Phone.WaitFor("A Lantern In The Orchard (Revised)");
            Assert.Contains("The Well Beside The Road", refreshed);
            Assert.Contains("A Lantern In The Orchard (Revised)", refreshed);

            var letter = Phone.Do("tap A Lantern In The Orchard (Revised)");
            // The revised letter must offer three Download links, all on the loopback server that
            // AppTest started.
            Assert.Equal(3, Lines(letter).Count(l => l.StartsWith("link Download -> http://127.0.0.1:")));
        }

        [Fact]
        public async Task ResumingTheAppReloadsBothLists()
        {
            Start();
            // Syncing through the provider stores the new service without redrawing the page, so
            // it stays off screen until SendResume reloads the lists.
            await Resolve<IChurchServiceProvider>().GetLatestServicesFromWebAsync();
            Assert.DoesNotContain("The Well Beside The Road", Phone.Screen());

            Phone.App.SendResume();
            Assert.Contains("The Well Beside The Road", Phone.WaitFor("The Well Beside The Road"));
        }

        [Fact]
        public void AFailedRefreshKeepsTheStoredServicesAndEndsTheRefreshing()
        {
            Start();
            // Pointing the storage at an address with no server makes the pull fail. The stored
            // services must stay, and IsRefreshing must drop back to false.
            Environment.SetEnvironmentVariable("MIMETOR_STORAGE_URL", "http://127.0.0.1:9");
            var screen = Phone.Do("pull");
            Assert.Contains("The Gate Of The Vineyard", screen);
            var page = ((NavigationPage)Phone.App.MainPage).CurrentPage;
            Assert.False(((MainPageModel)page.BindingContext).IsRefreshing);
        }

        [Fact]
        public async Task AServiceThatFailedToDownloadIsDownloadedOnTheNextRefresh()
        {
            Start();
            // The first sync stores the manifests but none of the files, so the next pull must
            // fetch the files that failed.
            await SyncWithoutFiles(() => Resolve<IChurchServiceProvider>().GetLatestServicesFromWebAsync());
            Phone.Do("pull");
            Assert.Contains("The Well Beside The Road", Phone.WaitFor("The Well Beside The Road"));
        }

        [Fact]
        public void TappedServicesAndFooterLinksOpenTheirPages()
        {
            Start();
            Assert.StartsWith("== ServiceLetter", Phone.Do("tap The Gate Of The Vineyard"));
            Phone.Do("back");
            Assert.StartsWith("== EventAnnouncement", Phone.Do("tap Silent Prayer"));
            Phone.Do("back");
            Assert.StartsWith("== SearchPage", Phone.Do("tap View All Services"));
            Phone.Do("back");
            Assert.StartsWith("== Profile", Phone.Do("tap [ic_user]"));
            Phone.Do("back");

            Assert.Contains("action sheet: Contact Us", Phone.Do("tap contact us"));
            Phone.Do("answer Visit Our Website");
            Assert.Contains("open https://church.example", Printed.ToString());
        }
    }

    public class NoticesTests : AppTest
    {
        [Fact]
        public void ShowsThePublishedNoticesNewestFirstAndOpensTheirLinks()
        {
            Start();
            var lines = Lines(Phone.Do("tap notifications")).ToList();
            Assert.Equal("== Notifications", lines[0]);
            // Newer notices come first, so Choir Practice Moves must stand above Parking Lot
            // Repairs, and Camp Meeting Dates must be absent.
            Assert.True(lines.IndexOf("Choir Practice Moves") < lines.IndexOf("Parking Lot Repairs"));
            Assert.DoesNotContain("Camp Meeting Dates", lines);
            Assert.Contains("Choir practice now meets on Thursdays. See the choir page for the new times.", lines);

            Phone.Do("tap link the choir page");
            Assert.Contains("open https://church.example/choir", Printed.ToString());
        }

        [Fact]
        public async Task ANoticeThatFailedToDownloadIsDownloadedOnTheNextSync()
        {
            Start();
            // The sync stores the notice without its file, so opening the notices page must
            // trigger the download that failed.
            await SyncWithoutFiles(() => Resolve<INotificationService>().GetLatesNotificationsFromWebAsync());
            Phone.Do("tap notifications");
            Assert.Contains("Choir Practice Moves", Phone.WaitFor("Choir Practice Moves"));
        }
    }
}
