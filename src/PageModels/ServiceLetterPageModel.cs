/*
 * Shows one service's letter page: it receives a Service as navigation payload, fills in its
 * previous services and audio files from the two providers, and only then publishes it as
 * ServiceItem for binding. Its commands open the audio player for a service id, or fetch a
 * previous service by id and navigate to a new letter page for it. InitializeAsync also keeps the
 * screen on when running on Android.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using MimeTor.Models;
using MimeTor.PageModels.Base;
using MimeTor.Services;
using System.Threading.Tasks;
using Xamarin.Essentials;
using ImageButton = Xamarin.Forms.ImageButton;

namespace MimeTor.PageModels
{
    public class ServiceLetterPageModel : PageModelBase
    {
        //
        // Page Bound Properties
        //
        private Service _serviceItem;
        public Service ServiceItem
        {
            get { return _serviceItem;  }
            set { SetProperty(ref _serviceItem, value); }
        }

        private WebView _letterWebView;
        public WebView LetterWebView
        {
            get { return _letterWebView; }
            set { SetProperty(ref _letterWebView, value); }
        }

        //
        // Page Command Bindings
        //
        private ICommand _openAudioPlayerCommand;
        public ICommand OpenAudioPlayerCommand
        {
            get { return _openAudioPlayerCommand; }
            set { SetProperty(ref _openAudioPlayerCommand, value); }
        }

        private ICommand _openPreviousServiceCommand;
        public ICommand OpenPreviousServiceCommand
        {
            get { return _openPreviousServiceCommand; }
            set { SetProperty(ref _openPreviousServiceCommand, value); }
        }

        //
        // Services
        //
        private readonly INavigationService _navigationService;
        private readonly IChurchServiceProvider _churchServiceProvider;
        private readonly ITabernacleAudioService _tabernacleAudioService;

        //
        // Constructor
        //
        public ServiceLetterPageModel(INavigationService navigationService, IChurchServiceProvider churchServiceProvider, ITabernacleAudioService tabernacleAudioService)
        {
            // Services
            this._navigationService = navigationService;
            this._churchServiceProvider = churchServiceProvider;
            this._tabernacleAudioService = tabernacleAudioService;

            // Register command handlers
            OpenAudioPlayerCommand = new Command(OpenAudioPlayer);
            OpenPreviousServiceCommand = new Command(OpenPreviousService);
        }

        public override Task InitializeAsync(object navigationData = null)
        {
            if (navigationData != null)
            {
               // Not awaited: InitializeAsync returns while the previous services and audio files
               // are still loading.
               LoadPreviousServices(navigationData as Service);
            }
            // Compared with the platform name Device.RuntimePlatform reports; other platforms
            // leave the screen setting alone.
            if (Device.RuntimePlatform == "Android")
            {
                DeviceDisplay.KeepScreenOn = true;
            }
            return base.InitializeAsync(navigationData);
        }

        public async void LoadPreviousServices(Service service)
        {
            // Both lists are attached to the Service object before ServiceItem is set, so bindings
            // see a complete item in one property change; the two loads run one after the other.
            service.PreviousServices = await _churchServiceProvider.GetPreviousServices(service);
            service.AudioFiles = await _tabernacleAudioService.GetByServiceId(service.ServiceId);
            ServiceItem = service;
        }


        private void OpenAudioPlayer(Object sender)
        {
            // The sender must be a boxed int service id; ServiceAudioViewModel.InitializeAsync
            // casts it back the same way.
            int serviceId = (int)sender;
            _navigationService.NavigateToAsync<ServiceAudioViewModel>(serviceId);
        }

        private async void OpenPreviousService(Object sender)
        {
            int previousServiceId = (int)sender;
            // Fetches the full Service by id so the new letter page gets the same payload type as
            // when opened from search.
            Service previousService = await _churchServiceProvider.GetServiceById(previousServiceId);
            await _navigationService.NavigateToAsync<ServiceLetterPageModel>(previousService);
        }

    }
}
