// Stand-in for Xamarin.CommunityToolkit: the MediaElement of the intro video, playing as a
// phone's player would: with AutoPlay it opens its Source; a source it cannot open raises
// MediaFailed, one it opened raises MediaEnded when played.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class MediaElement : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(MediaElement));

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(MediaElement), true);

        bool stopped;

        public MediaElement()
        {
            // Opened once the element is built, as a platform player is once it is shown.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (AutoPlay && !stopped)
                    Open();
            });
        }

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public Aspect Aspect { get; set; }

        public bool ShowsPlaybackControls { get; set; }

        public bool KeepScreenOn { get; set; }

        public event EventHandler MediaEnded;

        public event EventHandler MediaFailed;

        public void Stop()
        {
            stopped = true;
        }

        async void Open()
        {
            bool opened;
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                using (var response = await client.GetAsync(Source, HttpCompletionOption.ResponseHeadersRead))
                    opened = response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                opened = false;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                if (stopped)
                    return;
                if (opened)
                    MediaEnded?.Invoke(this, EventArgs.Empty);
                else
                    MediaFailed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
