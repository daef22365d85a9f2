/*
 * Keeps app-wide static handles to each data manager and lets pages open, close and reset them; it
 * also has a connectivity check and helpers that pass web addresses to Platform.OpenUri. Each
 * Subscribe method stores the result of that manager's Init in a static field. Its Unsubscribe
 * partner calls CloseAndUnsubscribe and sets the field to null, so the next Subscribe starts
 * fresh. CloseAllSubscribedDB closes every manager still held and the Reading and TapedService
 * connections, but leaves the fields set. Anything that uses a manager field expects the matching
 * Subscribe method to have run first.
 */
using MimeTor.Manager;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using GALRERA.Data.Interface;
using GALRERA.Util;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Essentials.MainThread;
using static Xamarin.Forms.Application;

namespace MimeTor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// These fields are shared by the whole app and stay null until the matching Subscribe
        /// method runs, and again after Unsubscribe.
        /// </summary>
        static BaseEntryManager _BaseEntryManager;
        static FileManager _FileManager;
        static PreferenceManager _PreferenceManager;
        static ReadingManager _ReadingManager;
        static GospelTapingManager _GospelTapingManager;
        static SermonManager _SermonManager;
        public static IDataBaseConnection DBInitialized;
        public static bool returnFromFeaturedEvent;
        public static PopupManager popupManagerInstance;

        public static bool ChkInternetAccess()
        {
            // The saved "IsOnline" preference works as a user switch: when false, the method
            // reports offline even with a live network. DefAppPref.Online is used when no value is
            // saved.
            bool isOnline = GALRERA.Util.Preference.DefaultPreference.GetBoolean("IsOnline", DefAppPref.Online);
            if (isOnline)
            {
                // Only full Internet access counts; local, constrained or no access all return
                // false.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet) // Determine whether Internet is available
                    return true;
                else
                    return false;
            }
            else
                return false;


        }

        public static void CloseAllSubscribedDB()
        {
            // The null-conditional calls skip managers that were never subscribed or were already
            // unsubscribed, so this can run at any time. The fields are not cleared, so a later
            // Unsubscribe still calls CloseAndUnsubscribe on these managers.
            App._BaseEntryManager?.CloseAllDB(); // Must close all DB connections
            App._FileManager?.CloseDB();
            App._PreferenceManager?.CloseDB();
            App._ReadingManager?.CloseDB();
            // The DBConnection Reading and TapedService connections are closed directly, even when
            // no manager field is set.
            GALRERA.Util.DBConnection.Reading.Close();
            App._SermonManager?.CloseDB();
            App._GospelTapingManager?.CloseDB();
            GALRERA.Util.DBConnection.TapedService.Close();
            return;
        } // End of CloseAllSubscribedDB

        public static void SubscribeAllDB()
        {
            // Managers are opened in this order: reading, service, preference, base entry, file,
            // sermon. Each Init result replaces any manager already held, and the old one is not
            // closed here.
            SubscribeReadingDB();
            SubscribeServiceDB();
            SubscribePreferenceDB();
            SubscribeBaseEntryDB();
            SubscribeFileDB();
            SubscribeSermonDB();
            return;
        } // End of SubscribeAllDB

        public static void SubscribeBaseEntryDB()
        {
            App._BaseEntryManager = BaseEntryManager.Init();
        } // End of Subscribe BaseEntryDB

        public static void UnsubscribeBaseEntryDB()
        {
            App._BaseEntryManager?.CloseAndUnsubscribe();
            // Setting the field to null makes repeat calls harmless and lets CloseAllSubscribedDB
            // skip this manager.
            App._BaseEntryManager = null;
        } // End of UnSubscribe BaseEntryDB


        public static void SubscribeFileDB()
        {
            App._FileManager = FileManager.Init();
        } // End of Subscribe FileDB

        public static void UnsubscribeFileDB()
        {
            App._FileManager?.CloseAndUnsubscribe();
            App._FileManager = null;
        } // End of UnSubscribe FileDB

        public static void SubscribeReadingDB()
        {
            App._ReadingManager = ReadingManager.Init();
        } // End of SubscribeReadingDB

 
        public static void UnsubscribeReadingDB()
        {
            App._ReadingManager?.CloseAndUnsubscribe();
            App._ReadingManager = null; // Reset the Spent Connection 
        } // End of UnsubscribeReadingDB

        public static void SubscribePreferenceDB()
        {
            App._PreferenceManager = PreferenceManager.Init();
        } // End of SubscribePreferenceDB

        public static void UnsubscribePreferenceDB()
        {
            App._PreferenceManager?.CloseAndUnsubscribe();
            App._PreferenceManager = null;
        } // End of UnsubscribePreferenceDB

        public static void SubscribeSermonDB()
        {
            App._SermonManager = SermonManager.Init();
        } // End of SubscribeSermonDB

        public static void UnsubscribeSermonDB()
        {
            App._SermonManager?.CloseAndUnsubscribe();
            App._SermonManager = null;
            return;
        } // End of UnubscribeSermonDB

        public static void SubscribeServiceDB()
        {
            App._GospelTapingManager = GospelTapingManager.Init();
            return;
        } // End of SubscribeServiceDB

        public static void UnsubscribeServiceDB()
        {
            App._GospelTapingManager?.CloseAndUnsubscribe();
            App._GospelTapingManager = null; // Reset the Spent Connection 
            return;
        } // End of UnsubscribeServiceDB


        public static void LaunchProductionApp()
        {
            GALRERA.Util.Platform.OpenUri("https://www.ministry.example/app/");
            return; // Nothing to Return
        } // End of LaunchProductionApp

        public static void LaunchOneSignalWebSite()
        {
            GALRERA.Util.Platform.OpenUri("https://onesignal.com/");
            return; // Nothing to Return
        } // End of LaunchOneSignalWebSite

        /// <summary>
        /// The url goes to Platform.OpenUri unchanged, with no check here.
        /// </summary>
        public static void LaunchUrl(string url)
        {
            GALRERA.Util.Platform.OpenUri(url);
            return; // Nothing to Return
        } // End of LaunchUrl

    } // End of App Class
} // End of App Namespace
