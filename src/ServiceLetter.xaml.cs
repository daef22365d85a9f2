using MimeTor.PageModels;
using MimeTor.Util;
using MediaManager;

using Newtonsoft.Json.Linq;

using System.Net;

using GALRERA.Util;

using Xamarin.Forms;

namespace MimeTor
{
    public partial class ServiceLetter : ContentPage
    {
        private IAppHandler _appHandler;

        public ServiceLetter()
        {
            InitializeComponent();
            _appHandler = DependencyService.Get<IAppHandler>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            /// If we leave the audio playing in the background even though the user has switched to another portion of the app,
            /// it will still count as an active media session in the system's media control center. Thus, on Android we stop
            /// the audio whenever the service letter page appears.
            if (Device.RuntimePlatform == Device.Android)
            {
                var mediaManager = CrossMediaManager.Current;
                /// Cut the audio in case something else is using it and this one has been in the background for a while.
                mediaManager.Stop();
                /// The audio file may still be in use by another user of the AudioPlayer, because we don't create
                /// more than one of them. Thus, we seek to the beginning to start the audio over again when it's remounted.
                mediaManager.SeekTo(System.TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Every link tapped in the letter passes through here. Each handled scheme sets Cancel so
        /// the web view stays on the letter; any other scheme falls through and navigates normally.
        /// </summary>
        private void WebviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            /// External URL, such as "GALRERA Notes" or other non-native app feature
            if (e.Url.StartsWith("http://") || e.Url.StartsWith("https://"))
            {
                DeviceSystem.Main.OpenBrowser(e.Url);
                e.Cancel = true;
            }
            else if (e.Url.StartsWith("thetable://"))
            {
                _appHandler.LaunchApp(e.Url);
                e.Cancel = true;
            }
            /// Service Letter HTML page tells us to browse within our native app
            else if (e.Url.StartsWith("previous::"))
            {
                // The payload after the prefix is URL-encoded JSON, e.g.
                // "previous::%7B%22ServiceId%22%3A12%7D" decodes to {"ServiceId":12}. Replace
                // removes every occurrence of the prefix, not just the leading one.
                var data = WebUtility.UrlDecode(e.Url.Replace("previous::", ""));
                // Value<int> yields 0 when ServiceId is absent; malformed JSON throws inside the
                // event handler.
                var serviceId = JObject.Parse(data).Value<int>("ServiceId");
                ((ServiceLetterPageModel)BindingContext).OpenPreviousServiceCommand.Execute(serviceId);
                e.Cancel = true;
            }
            /// Service Letter HTML page tells us to play audio
            else if (e.Url.StartsWith("listen::"))
            {
                // Same encoded JSON payload as the previous:: branch.
                var data = WebUtility.UrlDecode(e.Url.Replace("listen::", ""));
                var serviceId = JObject.Parse(data).Value<int>("ServiceId");
                ((ServiceLetterPageModel)BindingContext).OpenAudioPlayerCommand.Execute(serviceId);
                e.Cancel = true;
            }
        }
    }
}
