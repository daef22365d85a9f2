/*
 * Builds the app shell at construction time. It shows an initial main page, sets up iOS push
 * notifications, applies a theme that follows the system light/dark setting, configures Serilog to
 * write to debug output and initialises single sign-on. Navigation waits for OnStart, which opens
 * the database first and then routes to either the main page model or a progress view model,
 * depending on a persisted flag. OnResume broadcasts a "LoadServices" message instead of
 * navigating again.
 */
using System.Threading.Tasks;
using MimeTor.PageModels;
using MimeTor.Services;
using MimeTor.Sso;
using MimeTor.Themes;
using MimeTor.Util;
using MimeTor.PageModels.Base;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using Serilog;
using Serilog.Events;
using Xamarin.Forms;
using System.Collections.Generic;

namespace MimeTor
{
    public partial class App : Application
    {
        /// <summary>
        /// Shared logger for the rest of the app. It stays null until SetupLogging runs in the
        /// constructor, so the push and theme setup that run before it cannot use it.
        /// </summary>
        public static ILogger Log;

        public App()
        {
            InitializeComponent();
            MainPage = new MainPage();

            RegisterPushNotifiations();
            DetectSystemThemeChange();
            SetupLogging();
            SsoManager.Init();
        }

        private async Task InitNavigation()
        {
            // The database is opened before any page model asks for its services, so the
            // services that open their connection from their constructors find it ready.
            await PageModelLocator.Resolve<IDatabaseService>().GetInstance();
            var navigationService = PageModelLocator.Resolve<INavigationService>();
            
                // The flag lives in Application.Properties. A missing key behaves like false, so
                // the user is sent to the progress view model until the flag is stored as true.
                if (Current.Properties.ContainsKey("downloaded-initial-batch-v2") &&
                    (bool) Current.Properties["downloaded-initial-batch-v2"])
                {
                    await navigationService.NavigateToAsync<MainPageModel>();
                }
                else
                {
                    await navigationService.NavigateToAsync<ProgressViewModel>();    
                }    
            
        }

        void RegisterPushNotifiations()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Push setup runs only on iOS, and the app ID depends on whether the build is
                // in-house. Auto-prompt and in-app launch URLs are turned off at init.
                // Notifications that arrive while the app is in focus are shown as system
                // notifications.
                OneSignal.Current
                    .StartInit(AppDistro.Main.InHouseBuild ? "YOUR_INHOUSE_ONESIGNAL_APP_ID" : "YOUR_APPSTORE_ONESIGNAL_APP_ID")
                    .Settings(new Dictionary<string, bool>
                    {
                        {OneSignal.kOSSettingsKeyAutoPrompt, false},
                        {OneSignal.kOSSettingsKeyInAppLaunchURL, false}
                    })
                    .InFocusDisplaying(OSInFocusDisplayOption.Notification)
                    .EndInit();

                OneSignal.Current.RegisterForPushNotifications();
            }
        }

        void DetectSystemThemeChange()
        {
            // Applied once for the current theme, then again on every later system theme change
            // through the event below.
            SetTheme(Current.RequestedTheme);

            Current.RequestedThemeChanged += (obj, args) => { SetTheme(args.RequestedTheme); };
        }

        void SetTheme(OSAppTheme SystemTheme)
        {
            // Unspecified falls back to the dark theme. Because there is no default case, any
            // other value leaves Current.Resources unchanged.
            switch (SystemTheme)
            {
                case OSAppTheme.Dark:
                    Current.Resources = new DarkTheme();
                    break;
                case OSAppTheme.Light:
                    Current.Resources = new LightTheme();
                    break;
                case OSAppTheme.Unspecified:
                    Current.Resources = new DarkTheme();
                    break;
            }
        }

        
        private void SetupLogging()
        {
            // Both the minimum level and the sink level are Verbose, so every event reaches debug
            // output. Destructured objects are cut off at a depth of 3.
            Serilog.Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Verbose()
                .Destructure.ToMaximumDepth(3)
                .WriteTo.Debug(LogEventLevel.Verbose)
                .CreateLogger();
            Log = Serilog.Log.Logger;
        }

        /// <summary>
        /// async void matches the void override. Navigation starts here rather than in the
        /// constructor, after the shell and services are set up.
        /// </summary>
        protected override async void OnStart()
        {
            await InitNavigation();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            // Sends "LoadServices" with the App as sender to whatever MessagingCenter subscribers
            // are registered for it.
            MessagingCenter.Send<Application>(this, "LoadServices");
        }
    }
}
