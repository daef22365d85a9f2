/*
 * Backs the main page with bindable text for a clock and a days, hours and minutes countdown, the
 * upcoming and previous service lists, and commands that open other pages. Tick works out the
 * clock and countdown from whatever UpcomingServices holds at that moment. It runs once in the
 * constructor, every second from a timer, and after each LoadServices. LoadServices fills both
 * lists from IChurchServiceProvider on InitializeAsync, on a LoadServices message and after
 * Refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GALRERA.Util;
using MimeTor.Models;
using MimeTor.PageModels.Base;
using MimeTor.Services;
using MimeTor.Util;
using Xamarin.Forms;

namespace MimeTor.PageModels
{
    /// <summary>
    /// The main page: the Jeffersonville clock, the countdown to the next service, the upcoming
    /// and previous services, and the links to the other pages.
    /// </summary>
    public class MainPageModel : PageModelBase
    {
        /// <summary>
        /// How many previous services the page lists.
        /// </summary>
        const int PreviousServicesCount = 10;

        private string _jeffersonvilleTimeClock;
        public string JeffersonvilleTimeClock
        {
            get { return _jeffersonvilleTimeClock; }
            set { SetProperty(ref _jeffersonvilleTimeClock, value); }
        }

        private bool _isCountdownVisible;
        public bool IsCountdownVisible
        {
            get { return _isCountdownVisible; }
            set { SetProperty(ref _isCountdownVisible, value); }
        }

        /// <summary>
        /// The three timer pairs hold the whole days, the hours left over (0 to 23) and the minutes
        /// left over (0 to 59), each with a singular or plural word.
        /// </summary>
        private string _timerLargeInterval;
        public string TimerLargeInterval
        {
            get { return _timerLargeInterval; }
            set { SetProperty(ref _timerLargeInterval, value); }
        }

        private string _timerLargeIntervalDescription;
        public string TimerLargeIntervalDescription
        {
            get { return _timerLargeIntervalDescription; }
            set { SetProperty(ref _timerLargeIntervalDescription, value); }
        }

        private string _timerMediumInterval;
        public string TimerMediumInterval
        {
            get { return _timerMediumInterval; }
            set { SetProperty(ref _timerMediumInterval, value); }
        }

        private string _timerMediumIntervalDescription;
        public string TimerMediumIntervalDescription
        {
            get { return _timerMediumIntervalDescription; }
            set { SetProperty(ref _timerMediumIntervalDescription, value); }
        }

        private string _timerSmallInterval;
        public string TimerSmallInterval
        {
            get { return _timerSmallInterval; }
            set { SetProperty(ref _timerSmallInterval, value); }
        }

        private string _timerSmallIntervalDescription;
        public string TimerSmallIntervalDescription
        {
            get { return _timerSmallIntervalDescription; }
            set { SetProperty(ref _timerSmallIntervalDescription, value); }
        }

        private ObservableCollection<Service> _upcomingServices;
        public ObservableCollection<Service> UpcomingServices
        {
            get { return _upcomingServices; }
            set { SetProperty(ref _upcomingServices, value); }
        }

        /// <summary>
        /// Filled with PreviousServicesCount as recordCount and with the provider's first element
        /// removed.
        /// </summary>
        private ObservableCollection<Service> _services;
        public ObservableCollection<Service> Services
        {
            get { return _services; }
            set { SetProperty(ref _services, value); }
        }

        /// <summary>
        /// Bound to the pull gesture; Refresh sets it back to false when it finishes, whether or
        /// not the download succeeded.
        /// </summary>
        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        public ICommand OpenServiceCommand { get; }
        public ICommand OpenSearchCommand { get; }
        public ICommand OpenProfileCommand { get; }
        public ICommand OpenNotificationsCommand { get; }
        public ICommand OpenContactOptionsCommand { get; }
        public ICommand RefreshCommand { get; }

        private readonly INavigationService _navigationService;
        private readonly IChurchServiceProvider _churchServiceProvider;
        private readonly IMessageService _messageService;

        public MainPageModel(INavigationService navigationService, IChurchServiceProvider churchServiceProvider, IMessageService messageService)
        {
            _navigationService = navigationService;
            _churchServiceProvider = churchServiceProvider;
            _messageService = messageService;

            OpenServiceCommand = new Command(OpenService);
            OpenSearchCommand = new Command(async () => await _navigationService.NavigateToAsync<SearchPageModel>());
            OpenProfileCommand = new Command(async () => await _navigationService.NavigateToAsync<ProfilePageModel>());
            OpenNotificationsCommand = new Command(async () => await _navigationService.NavigateToAsync<NotificationsPageModel>());
            OpenContactOptionsCommand = new Command(OpenContactOptions);
            RefreshCommand = new Command(Refresh);

            // App.OnResume asks every listener to reload its services.
            MessagingCenter.Subscribe<Application>(this, "LoadServices", async sender => await LoadServices());

            // UpcomingServices is still null here, so this first tick sets only the clock and
            // keeps the countdown hidden.
            Tick();
            // Returning true keeps the timer repeating, and nothing here stops it.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                Tick();
                return true;
            });
        }

        public override async Task InitializeAsync(object navigationData = null)
        {
            await LoadServices();
            await base.InitializeAsync(navigationData);
        }

        private async Task LoadServices()
        {
            UpcomingServices = await _churchServiceProvider.GetMostRecentOrUpcomingPublishedService();
            Services = await _churchServiceProvider.GetLatestPublishedServices(PreviousServicesCount, removeFirstElement: true);
            // Ticks at once, so the countdown follows the new list without waiting up to a second
            // for the timer.
            Tick();
        }

        /// <summary>
        /// Sets the clock, and the countdown to the next upcoming service while one lies ahead.
        /// </summary>
        private void Tick()
        {
            var now = DateTimeUtil.Main.GetJeffTime();
            // The format h:mm:ss tt gives a 12-hour clock with no leading zero on the hour, e.g.
            // 3:07:09 PM.
            JeffersonvilleTimeClock = now.ToString("h:mm:ss tt");

            // Picks the earliest service strictly after now, so a service starting now or already
            // begun is skipped; a null or empty list gives null.
            var next = UpcomingServices?.Where(s => s.ServiceDate > now).OrderBy(s => s.ServiceDate).FirstOrDefault();
            // A hidden countdown keeps the six timer strings at their last values; they are not
            // cleared.
            IsCountdownVisible = next != null;
            if (next == null)
                return;

            // Example: a service 1 day, 2 h, 30 min and 45 s ahead shows 1 day, 2 hours, 30
            // minutes. Seconds are dropped, and Days has no cap, so 10 days ahead shows 10.
            var left = next.ServiceDate - now;
            TimerLargeInterval = left.Days.ToString();
            // Only exactly 1 takes the singular, so 0 reads as "0 days".
            TimerLargeIntervalDescription = left.Days == 1 ? "day" : "days";
            TimerMediumInterval = left.Hours.ToString();
            TimerMediumIntervalDescription = left.Hours == 1 ? "hour" : "hours";
            TimerSmallInterval = left.Minutes.ToString();
            TimerSmallIntervalDescription = left.Minutes == 1 ? "minute" : "minutes";
        }

        /// <summary>
        /// A tape service opens its letter; a prayer service or communion its announcement.
        /// </summary>
        private async void OpenService(object sender)
        {
            // The command parameter is the tapped item; anything that is not a Service is ignored.
            var service = sender as Service;
            if (service == null)
                return;
            // Any ServiceTypeId other than 0, 1 or 2 opens no page. The Service itself is passed
            // on as navigation data.
            if (service.ServiceTypeId == 0)
                await _navigationService.NavigateToAsync<ServiceLetterPageModel>(service);
            else if (service.ServiceTypeId == 1 || service.ServiceTypeId == 2)
                await _navigationService.NavigateToAsync<EventAnnouncementPageModel>(service);
        }

        private async void OpenContactOptions(object sender)
        {
            // Any returned text other than the two labels below, such as Cancel, matches no case
            // and does nothing.
            var action = await _messageService.DisplayActionSheetAsync("Contact Us", "Cancel", null, "Visit Our Website", "Send Us An Email");
            switch (action)
            {
                case "Visit Our Website":
                    DeviceSystem.Main.OpenBrowser("https://church.example");
                    break;
                case "Send Us An Email":
                    DeviceSystem.Main.OpenBrowser("mailto:office@church.example");
                    break;
            }
        }

        /// <summary>
        /// Run by the pull that set IsRefreshing: downloads the latest services, then lists them
        /// again; a failed download keeps the stored ones.
        /// </summary>
        private async void Refresh(object sender)
        {
            try
            {
                // Downloads into the provider's store; the lists themselves are read again in
                // finally.
                await _churchServiceProvider.GetLatestServicesFromWebAsync();
            }
            catch (Exception e)
            {
                // Logged and not rethrown, because an exception from an async void method would
                // escape to the synchronisation context.
                App.Log.Error(e, "Refreshing the services failed");
            }
            finally
            {
                // Runs after a failure too, so the page shows the services that were already
                // stored.
                await LoadServices();
                // Cleared last, so the refresh indicator stays up until the lists have been
                // reloaded.
                IsRefreshing = false;
            }
        }
    }
}
