/*
 * Holds the state behind a profile screen as bindable properties and commands. The constructor
 * builds four commands, fills the version and package text from Xamarin.Essentials AppInfo,
 * subscribes to the static SsoManager credentials event and asks SsoManager to update the GALRERA
 * login status. Credential changes for the GALRERA domain set IsLoggedIn, NameId and Name. Logging
 * in then fetches registration history when NameId is positive. Dispose detaches the event
 * handler.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MimeTor.PageModels.Base;
using MimeTor.Sso;
using MimeTor.Services;
using GALRERA.Util;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MimeTor.PageModels
{
    /// <summary>
    /// Profile screen state: app version and package id, single-sign-on status for the GALRERA
    /// domain, intro-video reset and the donations link.
    /// </summary>
    public class ProfilePageModel : PageModelBase
    {
        private string _appVersion = "";
        public string AppVersion { 
            get { return _appVersion; }
            set { SetProperty(ref _appVersion, value); }
        }

        private string _appBundleId = "";
        public string AppBundleId {
            get { return _appBundleId; }
            set { SetProperty(ref _appBundleId, value); }
        }

        private int _nameId;
        public int NameId {
            get { return _nameId; }
            set { SetProperty(ref _nameId, value); }
        }

        private string _name = "";
        public string Name {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        /// <summary>
        /// The button shows this text until a reset succeeds, then shows "Reset!" for the rest of
        /// this instance's life.
        /// </summary>
        private string _videoResetButtonText = "Reset Intro Video";
        public string VideoResetButtonText
        {
            get { return _videoResetButtonText; }
            set { SetProperty(ref _videoResetButtonText, value); }
        }

        private bool _isLoggedIn;

        public bool IsLoggedIn {
            get { return _isLoggedIn; }
            set { SetProperty(ref _isLoggedIn, value); }
        }

        /// <summary>
        /// Used only to fetch registration history for the signed-in NameId.
        /// </summary>
        private IRegistrationService _registrationService;

        private ICommand _galreraLoginCommand;
        public ICommand GalreraLoginCommand {
            get { return _galreraLoginCommand; }
            set { SetProperty(ref _galreraLoginCommand, value); }
        }
        private ICommand _galreraLogoutCommand;
        public ICommand GalreraLogoutCommand {
            get { return _galreraLogoutCommand; }
            set { SetProperty(ref _galreraLogoutCommand, value); }
        }
        private ICommand _resetIntroVideoCommand;
        public ICommand ResetIntroVideoCommand
        {
            get { return _resetIntroVideoCommand; }
            set { SetProperty(ref _resetIntroVideoCommand, value); }
        }
        private ICommand _openDonationsPageCommand;
        public ICommand OpenDonationsPageCommand {
            get { return _openDonationsPageCommand; }
            set { SetProperty(ref _openDonationsPageCommand, value); }
        }

        public ProfilePageModel(IRegistrationService registrationService)
        {
            _registrationService = registrationService;
            GalreraLoginCommand = new Command(LoginAsync);
            GalreraLogoutCommand = new Command(LogoutAsync);
            ResetIntroVideoCommand = new Command(ResetIntroVideo);
            OpenDonationsPageCommand = new Command(OpenDonationsPage);

            // For version 1.2 and build 34 this reads "Version 1.2 (build 34)".
            AppVersion = "Version " + AppInfo.VersionString + " (build " + AppInfo.BuildString + ")";
            AppBundleId = AppInfo.PackageName;
            // The subscription is made before the status update so that a credentials event raised
            // during that call reaches the handler.
            SsoManager.SsoCredentialsChanged += SsoManager_SsoCredentialsChanged;
            SsoManager.UpdateGalreraLoginStatus(false);
        }

        private async Task GetRegistrationHistory()
        {
            // NameId stays 0 until GALRERA credentials arrive, so the web call is skipped before
            // sign-in.
            if (NameId > 0)
                await _registrationService.GetRegistrationHistoryFromWeb(NameId);
        }

        /// <summary>
        /// async void matches the Action&lt;object&gt; that Command takes. IsLoggedIn is read after
        /// the await, so it holds whatever the credentials handler set while login ran.
        /// </summary>
        private async void LoginAsync(object sender)
        {
            App.Log.Information("Login GALRERA Clicked");
            await SsoManager.LoginGalreraAsync();
            if (IsLoggedIn)
                await GetRegistrationHistory();
        }

        /// <summary>
        /// Page state is not changed here. Any exception from logout is discarded, so IsLoggedIn,
        /// NameId and Name change only through the credentials event.
        /// </summary>
        private async void LogoutAsync(object sender)
        {
            App.Log.Information("Logout GALRERA Clicked");
            try
            {
                await SsoManager.LogoutGalreraAsync();
            }
            catch (Exception)
            {
                // just eat the error if we were already logged out.
            }
        }

        /// <summary>
        /// Clearing both stored flags makes the initial download and the intro video count as not
        /// done. The save is started without awaiting, so the button text changes at once.
        /// </summary>
        private void ResetIntroVideo(object sender)
        {
            Application.Current.Properties["downloaded-initial-batch-v2"] = false;
            Application.Current.Properties["watched-intro-video"] = false;
            Application.Current.SavePropertiesAsync();
            VideoResetButtonText = "Reset!";
        }

        private void OpenDonationsPage (object sender)
        {
            DeviceSystem.Main.OpenBrowser("https://donations.example/en/Account/Donation");
        }

        private void SsoManager_SsoCredentialsChanged(object sender, EventArgs e)
        {
            App.Log.Information("Credentials have changed!");
            // Only credentials from the GALRERA domain update this page; an empty SsoId counts as
            // signed out.
            if (sender == null)
                return;
            var cred = sender as SsoCredentialManager;
            if (cred.domain == "GALRERA")
            {
                // An SsoId of "" or null gives IsLoggedIn false, but NameId and Name are still
                // copied from the credentials.
                IsLoggedIn = !string.IsNullOrEmpty(cred.SsoId);
                NameId = cred.NameId;
                Name = cred.Name;
            }
        }

        /// <summary>
        /// SsoCredentialsChanged is reached through the type, not an instance. Until this runs,
        /// that event keeps a reference to this page model, and the handler keeps firing.
        /// </summary>
        public void Dispose()
        {
            SsoManager.SsoCredentialsChanged -= SsoManager_SsoCredentialsChanged;
        }
    }
}
