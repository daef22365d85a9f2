/*
 * Checks app-wide helpers on a started app. Subscribing opens the database files, and closing all
 * of them or unsubscribing each one closes them again. Internet access follows both the network
 * and the stored online preference, and launching an address reaches the launcher, which prints an
 * open line.
 */
using System.Linq;
using System.Net.NetworkInformation;
using GALRERA.Util;
using Xunit;

namespace MimeTor.Tests
{
    public class AppHelpersTests : AppTest
    {
        [Fact]
        public void TheDatabasesOpenAndCloseWithTheirSubscriptions()
        {
            Start();
            App.SubscribeAllDB();
            // The count of six matches the six separate Unsubscribe calls below, which together
            // must leave nothing open.
            Assert.Equal(6, DBConnection.OpenFiles.Count());
            // AppTest gives each test its own XDG_DATA_HOME folder, so the Sermon file must be
            // created there.
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "Sermon.db3")));

            App.CloseAllSubscribedDB();
            Assert.Empty(DBConnection.OpenFiles);

            App.SubscribeAllDB();
            App.UnsubscribeReadingDB();
            Assert.DoesNotContain("Reading.db3", DBConnection.OpenFiles);
            App.UnsubscribeBaseEntryDB();
            App.UnsubscribeFileDB();
            App.UnsubscribePreferenceDB();
            App.UnsubscribeSermonDB();
            App.UnsubscribeServiceDB();
            Assert.Empty(DBConnection.OpenFiles);
        }

        [Fact]
        public void InternetAccessNeedsThePreferenceAndTheNetwork()
        {
            Start();
            Assert.Equal(NetworkInterface.GetIsNetworkAvailable(), App.ChkInternetAccess());
            // Setting IsOnline to false must make the check fail even while the network is up.
            Phone.App.Properties["IsOnline"] = false;
            Assert.False(App.ChkInternetAccess());
        }

        [Fact]
        public void LaunchUrlOpensTheAddress()
        {
            Start();
            App.LaunchUrl("https://church.example/live");
            Assert.Contains("open https://church.example/live", Printed.ToString());
        }
    }
}
