using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GALRERA.Util
{
    /// <summary>
    /// What the app asks of the phone: its theme, its screen's shape and its browser.
    /// </summary>
    public sealed class DeviceSystem
    {
        public static DeviceSystem Main { get { return Nested.Main; } }
        private sealed class Nested
        {
            static Nested() { }
            internal static readonly DeviceSystem Main = new DeviceSystem();
        }

        private DeviceSystem() { }

        public bool IsDarkMode
        {
            get => Application.Current.RequestedTheme == OSAppTheme.Dark;
        }

        /// <summary>
        /// Screens taller than twice their width (19.5:9 and the like) have a notch; 16:9 ones do not.
        /// </summary>
        public bool HasNotch()
        {
            var display = DeviceDisplay.MainDisplayInfo;
            return Math.Max(display.Width, display.Height) / Math.Min(display.Width, display.Height) > 2;
        }

        public void OpenBrowser(string url)
        {
            Device.OpenUri(new Uri(url));
        }
    }
}
