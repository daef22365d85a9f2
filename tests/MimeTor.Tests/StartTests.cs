/*
 * Tests app startup and model display rules. StartTests drives a simulated phone through AppTest's
 * Start and Phone helpers and checks screen dumps whose first line names the view. ModelRuleTests
 * builds Notification and Service objects directly and checks their display properties.
 */
using System;
using System.Linq;
using MimeTor.Models;
using MimeTor.Themes;
using Xunit;

namespace MimeTor.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void FirstRunImportsTheBundledServicesAndLaterRunsOpenTheMainPage()
        {
            var progress = Start(toMainPage: false);
            Assert.StartsWith("== ProgressView", progress);
            Assert.Contains("Preparation Completed!", Phone.WaitFor("Preparation Completed!"));

            Phone.Do("tap continue");
            var main = Phone.WaitFor("The Gate Of The Vineyard");
            Assert.StartsWith("== MainPage", main);
            Assert.Contains("Seed Time And Harvest", main);
            Assert.Contains("The Gate Of The Vineyard", main);

            // Starting a second time after the import lands straight on the main page instead of
            // the progress view.
            Assert.StartsWith("== MainPage", Start(toMainPage: false));
        }

        [Fact]
        public void APhoneInTheLightThemeGetsTheLightTheme()
        {
            // Set before Start so the theme is chosen at startup.
            Environment.SetEnvironmentVariable("MIMETOR_THEME", "Light");
            Start();
            Assert.IsType<LightTheme>(Phone.App.Resources);
        }
    }

    public class ModelRuleTests
    {
        [Fact]
        public void NoticeContentsSplitAroundTheLinkOnlyWhenThereIsOne()
        {
            // An empty label makes the link itself serve as the label. Component 0 is the text
            // before {0} and DisplayContentsEnd is the text after it.
            var linked = new Notification { Contents = "Read {0} today", ContentLink = "https://church.example", ContentLinkLabel = "" };
            Assert.Equal("Read ", linked.DisplayComponent(0));
            Assert.Equal(" today", linked.DisplayContentsEnd);
            Assert.Equal("https://church.example", linked.DisplayLinkLabel);

            // Without a link, component 0 keeps Contents whole, placeholder included, and
            // component 1 is empty.
            var plain = new Notification { Contents = "No link {0} here", ContentLink = "" };
            Assert.Equal("No link {0} here", plain.DisplayComponent(0));
            Assert.Equal("", plain.DisplayComponent(1));
        }

        [Fact]
        public void SermonLengthShowsHoursAndMinutesOfTapeServicesOnly()
        {
            // 5400000 ms is 5400 s, or 90 min, shown as 1hr 30min; type 1 gets an empty string for
            // the same tape.
            Assert.Equal("1hr 30min", new Service { ServiceTypeId = 0, TapeMilliseconds = 5400000 }.DisplaySermonLength);
            Assert.Equal("", new Service { ServiceTypeId = 1, TapeMilliseconds = 5400000 }.DisplaySermonLength);
        }
    }
}
