// Stand-in for OneSignal (Com.OneSignal): push registration as App.RegisterPushNotifiations calls
// it; it prints the app id it was started with and the registration.
using System;
using System.Collections.Generic;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal.Abstractions
{
    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }
}

namespace Com.OneSignal
{
    public class OneSignal
    {
        public const string kOSSettingsKeyAutoPrompt = "kOSSettingsKeyAutoPrompt";
        public const string kOSSettingsKeyInAppLaunchURL = "kOSSettingsKeyInAppLaunchURL";

        public static OneSignal Current { get; } = new OneSignal();

        string appId;

        public Builder StartInit(string appId)
        {
            return new Builder(this, appId);
        }

        public void RegisterForPushNotifications()
        {
            Console.WriteLine("push: registered for notifications of " + appId);
        }

        public class Builder
        {
            readonly OneSignal oneSignal;
            readonly string appId;

            internal Builder(OneSignal oneSignal, string appId)
            {
                this.oneSignal = oneSignal;
                this.appId = appId;
            }

            /// <summary>
            /// This and InFocusDisplaying ignore their argument in this stub, while the OneSignal
            /// SDK applies both.
            /// </summary>
            public Builder Settings(Dictionary<string, bool> settings)
            {
                return this;
            }

            public Builder InFocusDisplaying(OSInFocusDisplayOption option)
            {
                return this;
            }

            public void EndInit()
            {
                oneSignal.appId = appId;
                Console.WriteLine("push: started with app id " + appId);
            }
        }
    }
}
