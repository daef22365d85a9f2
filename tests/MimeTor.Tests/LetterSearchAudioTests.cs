/*
 * Tests the service letter page, the audio player and the search page by tapping, typing and
 * waiting on the phone's screen text. Each class starts the app fresh through AppTest. The audio
 * tests and one search test first pull from the content storage so that services found only there
 * appear. Some helpers pick screen lines by position, so they depend on the page layout.
 */
using System.Linq;
using System.Threading;
using MimeTor.PageModels;
using Xamarin.Forms;
using Xunit;

namespace MimeTor.Tests
{
    public class LetterTests : AppTest
    {
        [Fact]
        public void ShowsTheLetterWithItsPreviousServicesAndFollowsItsLinks()
        {
            Start();
            var letter = Phone.Do("tap The River Under The Bridge");
            Assert.StartsWith("== ServiceLetter", letter);
            Assert.Contains("We listen again together to the river message", letter);
            Assert.Contains("19:00 - HOME", letter);
            Assert.Contains("The River Under The Bridge", letter);

            // The link text is a previous service's date label. Tapping it opens that service's
            // letter, which links on to yet another service.
            var previous = Phone.Do("tap link March 01, 2026 BT");
            Assert.Contains("This Sunday we gather to hear about the river", previous);
            Assert.Contains("link March 04, 2026 HOME", previous);

            // Opening an external link prints an open line into Printed, and the assertions read
            // that line.
            Phone.Do("tap link Read on The Table");
            Assert.Contains("open https://table.example/#/en/sermon/58-0302M", Printed.ToString());
            Phone.Do("go thetable://58-0302M");
            Assert.Contains("launch thetable://58-0302M", Printed.ToString());
        }

        [Fact]
        public void AServiceWithoutOtherServicesOfItsTapeSaysSo()
        {
            Start();
            Assert.Contains("There are no other services for this Tape.", Phone.Do("tap The Gate Of The Vineyard"));
        }
    }

    public class AudioTests : AppTest
    {
        /// <summary>
        /// Opens the player from the letter of a service that the content storage adds.
        /// </summary>
        void OpenPlayer(string service)
        {
            Start();
            // The pull fetches the storage's services, and waiting for the title makes sure it
            // finished before the service is tapped.
            Phone.Do("pull");
            Phone.WaitFor(service);
            Phone.Do("tap " + service);
            Phone.Do("tap link Listen");
        }

        [Fact]
        public void PlaysPausesAndSwitchesTheServiceParts()
        {
            OpenPlayer("The Well Beside The Road");
            // The part's length is known once its file has been read.
            var player = Phone.WaitFor("0:00:03");
            Assert.StartsWith("== ServiceAudioView", player);
            Assert.Contains("0:00:03", player);
            Assert.Contains("[ic_pause_solid]", player);

            // Sleeping a second and a half lets the position move off zero before the player is
            // paused.
            Thread.Sleep(1500);
            var paused = Phone.Do("tap [ic_pause_solid]");
            Assert.Contains("[ic_play_solid]", paused);
            var position = Position(paused);
            Assert.NotEqual("0:00:00", position);
            // While the player is paused, waiting one second must leave the position unchanged.
            Assert.Equal(position, Position(Phone.Do("wait 1")));

            var closing = Phone.Do("tap Closing");
            // The Closing part is five seconds long. After waiting six, it has ended, so the
            // position and length labels both read 0:00:05 and the button shows play again.
            Assert.Contains("0:00:05", closing);
            var ended = Phone.Do("wait 6");
            Assert.Equal(2, Lines(ended).Count(l => l == "0:00:05"));
            Assert.Contains("[ic_play_solid]", ended);

            // A player page that was left no longer follows the player.
            var left = (ServiceAudioViewModel)((NavigationPage)Phone.App.MainPage).CurrentPage.BindingContext;
            Phone.Do("back");
            var leftAt = left.Position;
            Phone.Do("tap link Listen");
            Phone.Do("wait 1.5");
            Assert.Equal(leftAt, left.Position);
        }

        [Fact]
        public void AServiceWithoutAudioPartsOpensThePlayerWithNothingToPlay()
        {
            OpenPlayer("The Shepherd At The Well");
            var player = Phone.Do("wait 1");
            Assert.StartsWith("== ServiceAudioView", player);
            Assert.Contains("65-0221M The Shepherd At The Well", player);
            Assert.DoesNotContain("[ic_play_solid]", player);
            // The page shows no play button and prints no unhandled error, so a service without
            // parts must open without throwing.
            Assert.DoesNotContain("unhandled", Printed.ToString());
        }

        // The position label stands above the length label, which stands above the play button.
        static string Position(string screen) => Lines(screen).Reverse().Skip(3).First();
    }

    public class SearchTests : AppTest
    {
        [Fact]
        public void SearchMarksTheWordCountsTheResultsAndClearingBringsTheListBack()
        {
            Start();
            Phone.Do("tap View All Services");
            // Typing river finds two results, with the word marked by asterisks. The extra hit is
            // summarised as "+ 1 more result".
            var found = Phone.Do("type river");
            Assert.Contains("2 results", found);
            Assert.Contains("58-0302M The *River* Under The Bridge", found);
            Assert.Contains("+ 1 more result", found);

            // Typing zebra<> keeps only zebra after filtering and matches nothing. An empty query
            // then brings the full list back.
            Assert.Contains("no results", Phone.Do("type zebra<>"));
            var list = Phone.Do("type ");
            Assert.Contains("Seed Time And Harvest", list);
            Assert.StartsWith("== ServiceLetter", Phone.Do("tap Seed Time And Harvest"));
        }

        [Fact]
        public void AOneLineLetterGivesItsFirstParagraphWithAHitAndCountsTheOthers()
        {
            Start();
            Phone.Do("pull");
            Phone.WaitFor("A Lantern In The Orchard (Revised)");
            Phone.Do("tap View All Services");
            var found = Lines(Phone.Do("type lantern"));
            Assert.Contains("The youth camp hears about a *lantern* left burning in an orchard at harvest.", found);
            Assert.Contains("+ 1 more result", found);
        }

        [Fact]
        public void SearchDropsCharactersOutsideTheAllowedSet()
        {
            // The page model is resolved without starting the app, to test the filter alone. The
            // characters <, > and % are dropped, while letters, digits, spaces and ' ? ( ) - # /
            // are kept.
            var search = Resolve<SearchPageModel>();
            Assert.Equal("grace", search.filterSearchQuery("grace<>%"));
            Assert.Equal("Who's there? (1-2) #3/4", search.filterSearchQuery("Who's there? (1-2) #3/4"));
        }
    }
}
