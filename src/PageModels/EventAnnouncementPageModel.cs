/*
 * Shows one Service passed in by navigation and, after a VGR single sign-on login, opens either
 * that service's registration receipt or its event detail page. The constructor wires the three
 * commands and subscribes to the SsoManager credentials event, whose handler is the only code here
 * that sets IsLoggedIn and NameId. LoginAccount reads both after awaiting the login call, so it
 * relies on that event having fired by then. Registration checks first refresh the local
 * registration store from the web for NameId, then look up the service id locally.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using MimeTor.Models;
using MimeTor.Services;
using MimeTor.Sso;
using Xamarin.Forms;

namespace MimeTor.PageModels
{
    public class EventAnnouncementPageModel: Base.PageModelBase
    {

        public bool _isLoggedIn = false;
        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            set { SetProperty(ref _isLoggedIn, value); }
        }

        /// <summary>
        /// Stays 0 until VGR credentials arrive, and it is the account id used to fetch
        /// registration history.
        /// </summary>
        private int _nameId = 0;
        public int NameId
        {
            get { return _nameId; }
            set { SetProperty(ref _nameId, value); }
        }


        public Service _serviceItem;
        public Service ServiceItem
        {
            get { return _serviceItem; }
            set { SetProperty(ref _serviceItem, value); }
        }

        private ICommand _loginAccountCommand;
        public ICommand LoginAccountCommand
        {
            get { return _loginAccountCommand; }
            set
            {
                SetProperty(ref _loginAccountCommand, value);
            }
        }

        private ICommand _openServiceDetailCommand;
        public ICommand OpenServiceDetailCommand
        {
            get { return _openServiceDetailCommand; }
            set
            {
                SetProperty(ref _openServiceDetailCommand, value);
            }
        }

        private ICommand _closeViewCommand;
        public ICommand CloseViewCommand
        {
            get { return _closeViewCommand; }
            set
            {
                SetProperty(ref _closeViewCommand, value);
            }
        }

        private INavigationService _navigationService;
        private IRegistrationService _registrationService;
        public EventAnnouncementPageModel(
        INavigationService navigationService,
        IRegistrationService registrationService
        )
        {
            _navigationService = navigationService;
            _registrationService = registrationService;

            LoginAccountCommand = new Command(LoginAccount);
            OpenServiceDetailCommand = new Command(OpenServiceDetail);
            CloseViewCommand = new Command(CloseView);

            SsoManager.SsoCredentialsChanged += SsoManager_SsoCredentialsChanged;
            SsoManager.UpdateVgrLoginStatus(false);
        }

        public override Task InitializeAsync(object navigationData = null)
        {
            // The `as` cast leaves ServiceItem null when navigationData is not a Service.
            ServiceItem = navigationData as Service;
            return base.InitializeAsync(navigationData);
        }

        /// <summary>
        /// Refreshes the local store from the server for NameId before the lookup, so the answer
        /// reflects the server's list rather than older local rows. A null row means not
        /// registered.
        /// </summary>
        public async Task<bool> IsRegistered(int serviceId)
        {
            await _registrationService.GetRegistrationHistoryFromWeb(NameId);
            var reg = await _registrationService.GetRegistrationByServiceId(serviceId);
            return (reg != null);
        }

        /// <summary>
        /// async void lets the Command invoke it directly, but the caller cannot await it or see
        /// its exceptions.
        /// </summary>
        public async void LoginAccount(object sender)
        {
            await SsoManager.LoginVgrAsync();

            // IsLoggedIn holds whatever the credentials handler last set. If the login raised no
            // VGR change with a non-empty SsoId, nothing further happens.
            if (!IsLoggedIn)
                return;

            await _registrationService.GetRegistrationHistoryFromWeb(NameId);
            var reg = await _registrationService.GetRegistrationByServiceId(ServiceItem.ServiceId);
            // An existing registration is passed to the receipt page. Otherwise the service goes
            // to the detail page, where it can be registered.
            if (reg != null)
                await _navigationService.NavigateToAsync<RegistrationReceiptPageModel>(reg);
            else
                await _navigationService.NavigateToAsync<EventDetailPageModel>(ServiceItem);
        }

        private async void OpenServiceDetail(object sender)
        {
            await _navigationService.NavigateToAsync<EventDetailPageModel>(ServiceItem);
        }

        public async void CloseView(object sender)
        {
            await _navigationService.GoBackAsync();
        }

        private void SsoManager_SsoCredentialsChanged(object sender, System.EventArgs e)
        {
            App.Log.Information("Credentials have changed!");
            // Only a VGR-domain credentials manager updates the state, and an empty or null SsoId
            // marks the user as logged out.
            if(sender != null)
            {
                SsoCredentialManager s = sender as SsoCredentialManager;
                if(s.domain=="VGR")
                {
                    IsLoggedIn = !string.IsNullOrEmpty(s.SsoId);
                    NameId = s.NameId;
                }
            }
        }
    }
}
