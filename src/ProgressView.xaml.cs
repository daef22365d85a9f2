/*
 * Shows an intro video on first appearance and otherwise a progress indicator. On appearing, the
 * video is stopped and hidden when the device has no network access, runs iOS below 13, or a saved
 * flag marks it as watched. Only a video that plays to the end sets and saves that flag.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MimeTor
{
    public partial class ProgressView : ContentPage
    {
        public ProgressView() 
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            if (ShouldSkipVideo()) {
                IntroVideo.Stop();
                IntroVideo.IsVisible = false;
                IntroProgress.IsVisible = true;
            }
        }

        bool ShouldSkipVideo() {
            if (Connectivity.NetworkAccess == NetworkAccess.None) {
                return true;
            }

            if (
                Device.RuntimePlatform == "iOS"
                && DeviceInfo.Version.Major < 13 // iOS version < 13
            ) {
                return true;
            }

            // Checking for watched property
            var isWatched = Application.Current.Properties.ContainsKey("watched-intro-video")
                            && (bool) Application.Current.Properties["watched-intro-video"];

            if (isWatched) {
                return true;
            }

            return false;
        }

        void IntroVideoFinished(System.Object sender, System.EventArgs e) {
            IntroVideo.IsVisible = false;
            IntroProgress.IsVisible = true;
            // Persisting the flag makes later appearances skip the video, even after an app
            // restart; the save is not awaited.
            Application.Current.Properties["watched-intro-video"] = true;
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Failure does not set the watched flag, so playback is tried again on the next
        /// appearance.
        /// </summary>
        void IntroVideoFailed(System.Object sender, System.EventArgs e) {
            IntroVideo.IsVisible = false;
            IntroProgress.IsVisible = true;
        }
    }
}
