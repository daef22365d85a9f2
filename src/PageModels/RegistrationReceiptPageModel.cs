/*
 * Shows a receipt for one registration and manages the reminder the user can attach to it.
 * InitializeAsync takes the Registration from the navigation data, then starts loading the related
 * service and any stored reminder without awaiting them. A reminder lives in two places: a saved
 * LocalNotificationMessage, and an alert scheduled on the notification manager under the same ID.
 * AddReminder, RemoveReminder and CancelRegistration change both places while keeping HasReminder,
 * DoesNotHaveReminder and RemindMeLabel in step. NameId is filled only from SSO credential changes
 * and is passed along when cancelling and when saving a reminder.
 */
using MimeTor.Interfaces;
using MimeTor.Models;
using MimeTor.PageModels.Base;
using MimeTor.Services;
using MimeTor.Sso;
using MimeTor.Util;
using MimeTor.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;


namespace MimeTor.PageModels
{
  public class RegistrationReceiptPageModel : PageModelBase
  {

    #region Service fields

    private INavigationService _navigationService;
    private IMessageService _messageService;
    private INotificationManager _notificationManager;
    private IRegistrationService _registrationService;
    private IChurchServiceProvider _churchServiceProvider;
    private ILocalNotificationPersistenceService _localNotificationPersistenceService;

    #endregion

    #region Backing Fields

    /// <summary>
    /// Within this class it is set only by SsoManager_SsoCredentialsChanged for the VGR domain;
    /// until then it keeps its default of 0.
    /// </summary>
    private int _nameId;
    private Registration _selectedSlot;
    private Service _serviceItem;
    private LocalNotificationMessage _localMessage;
    private bool _hasReminder;
    private bool _registeredForWaitingList = false;
    private ICommand _openAnnouncementCommand;
    private ICommand _cancelRegistrationCommand;
    private ICommand _navigateHomeCommand;
    private ICommand _remindMeCommand;
    #endregion

    #region Private Fields
    /// <summary>
    /// Lead time in minutes of the current reminder, used to describe it in RemindMe; it is
    /// restored from storage or set by AddReminder.
    /// </summary>
    private int ReminderMinutesBefore;
    private string _remindMeLabel = "remind me";
    /// <summary>
    /// The one handler on the shared notification manager; each new page model replaces it, so a
    /// reminder shows its dialog once and earlier page models are let go.
    /// </summary>
    private static EventHandler _notificationReceived;
    #endregion 
    #region Public Properties

    public int NameId
    {
      get => _nameId;
      set => SetProperty(ref _nameId, value);
    }

    public Registration SelectedSlot
    {
      get => _selectedSlot;
      set => SetProperty(ref _selectedSlot, value);
    }

    public Service ServiceItem
    {
      get => _serviceItem;
      set => SetProperty(ref _serviceItem, value);
    }

    public LocalNotificationMessage LocalMessage
    {
      get => _localMessage;
      set => SetProperty(ref _localMessage, value);
    }

    public string RemindMeLabel
    {
      get => _remindMeLabel;
      set => SetProperty(ref _remindMeLabel, value);
    }

    public bool HasReminder
    {
      get => _hasReminder;
      set => SetProperty(ref _hasReminder, value);
      
    }
    /// <summary>
    /// Always the inverse of HasReminder: every place in this class that sets one also sets the
    /// other.
    /// </summary>
    private bool _doesNotHaveReminder = true;
    public bool DoesNotHaveReminder
    {
      get => _doesNotHaveReminder;
                set=> SetProperty(ref _doesNotHaveReminder, value);
    }

    public bool RegisteredForWaitingList
    {
      get => _registeredForWaitingList;
      set => SetProperty(ref _registeredForWaitingList, value);
    }

    public ICommand OpenAnnouncementCommand
    {
      get => _openAnnouncementCommand;
      set => SetProperty(ref _openAnnouncementCommand, value);
    }
    public ICommand CancelRegistrationCommand
    {
      get => _cancelRegistrationCommand;
      set => SetProperty(ref _cancelRegistrationCommand, value);
    }

    public ICommand NavigateHomeCommand
    {
      get => _navigateHomeCommand;
      set => SetProperty(ref _navigateHomeCommand, value);
    }

    public ICommand RemindMeCommand
    {
      get => _remindMeCommand;
      set => SetProperty(ref _remindMeCommand, value);
    }

    #endregion

    #region Constructors
    public RegistrationReceiptPageModel(INavigationService navigationService, IMessageService messageService, IRegistrationService registrationService, IChurchServiceProvider churchServiceProvider, ILocalNotificationPersistenceService localNotificationPersistenceService)
    {
      _navigationService = navigationService;
      _messageService = messageService;
      _registrationService = registrationService;
      _churchServiceProvider = churchServiceProvider;
      _localNotificationPersistenceService = localNotificationPersistenceService;
      NavigateHomeCommand = new Command<object>(NavigateHome);
      RemindMeCommand = new Command<object>(RemindMe);
      OpenAnnouncementCommand = new Command<object>(OpenAnnouncement);
      CancelRegistrationCommand = new Command<object>(CancelRegistration);
      // NameId reaches this page model only through this handler.
      SsoManager.SsoCredentialsChanged += SsoManager_SsoCredentialsChanged;

      SsoManager.UpdateVgrLoginStatus(false);
      _notificationManager = DependencyService.Get<INotificationManager>();
      _notificationManager.Initialize();
      // The previous page model's handler is detached before the static field is replaced, so only
      // this instance's handler stays attached.
      _notificationManager.NotificationReceived -= _notificationReceived;
      _notificationReceived = (sender, args) =>
      {
        // The event arguments must be an EventReminder; any other type throws here.
        var evtData = (EventReminder)args;

        _messageService.ShowAsync(evtData.Title, evtData.Message, "Close");

      };
      _notificationManager.NotificationReceived += _notificationReceived;

    }

    #endregion

    #region Overrides
    public override Task InitializeAsync(object navigationData = null)
    {
      //This is the Registration item
      SelectedSlot = navigationData as Registration;
      // navigationData must be a Registration; any other value leaves SelectedSlot null, and
      // reading isWaitingList then throws.
      RegisteredForWaitingList = SelectedSlot.isWaitingList;
      // Both loaders are async void, so InitializeAsync returns before ServiceItem and
      // LocalMessage are set, and they arrive later through property change notifications.
      GetChurchServiceByTimeSlot();
      GetLocalNotifications();
      return base.InitializeAsync(navigationData);
    }

    #endregion

    #region Private Methods

    private async void GetChurchServiceByTimeSlot()
    {
      ServiceItem = await _churchServiceProvider.GetServiceById(SelectedSlot.ServiceId);
    }

    private async void GetLocalNotifications()
    {
      // Restores the reminder state that AddReminder saved, so a reopened receipt shows the
      // existing reminder; if none is stored, the "remind me" defaults stay.
      LocalMessage = await _localNotificationPersistenceService.GetByServiceId(SelectedSlot.ServiceId);
      if (LocalMessage != null)
      {
        string minutesDesc = minutesDescription(LocalMessage.MinutesBefore);
        HasReminder = true;
        DoesNotHaveReminder = false;
        ReminderMinutesBefore = LocalMessage.MinutesBefore;
        RemindMeLabel = "reminder set for " + minutesDesc + " before";           
      }
		}

    private async void OpenAnnouncement(object sender)
    {
      // HideRegistrationButton is set on the loaded service before it is handed to the
      // announcement page as navigation data.
      var service = await _churchServiceProvider.GetServiceById(SelectedSlot.ServiceId);
      service.HideRegistrationButton = true;
      await _navigationService.NavigateToAsync<EventAnnouncementPageModel>(service, false);
     
    }

    private async void CancelRegistration(object sender)
    {
      // Nothing happens unless the user confirms; a false result from the service leaves the page
      // and the reminder unchanged and shows no message.
      if (await _messageService.ShowConfirmationAsync("Cancel", "Are you sure you want to cancel your reservation?", "Yes", "No"))
      {
        var result = await _registrationService.CancelRegistration(SelectedSlot, NameId);
        if (result)
        {
          // The reminder is cancelled and removed only after the server confirms the cancellation,
          // so a failed cancel keeps it.
          if (LocalMessage != null)
          {
            _notificationManager.CancelNotification(LocalMessage.ID);
            await _localNotificationPersistenceService.DeleteLocalNotification(LocalMessage.ID);
            LocalMessage = null;
          }
          await _messageService.ShowAsync("Event Cancellation", "Your reservation has been successfully cancelled.", "Close");
          await _navigationService.GoBackHomeAsync();
        }
      }
    }

    private void NavigateHome(object sender)
    {
      _navigationService.GoBackHomeAsync();
    }

    private async void RemindMe(object sender)
    {
      // With a reminder set, the sheet offers only removal; otherwise it lists four lead times.
      if (HasReminder)
      {
        string minutesDesc = minutesDescription(ReminderMinutesBefore);
        var action = await _messageService.DisplayActionSheetAsync("You have a reminder set for " + minutesDesc + " before your scheduled time.", "Cancel", "Remove Reminder");
        if (action == "Remove Reminder")
          RemoveReminder();
      } else
      {
        var action = await _messageService.DisplayActionSheetAsync("Select an amount of time to be reminded before your scheduled time.", "Cancel", null, "3 hours before", "2 hours before", "1 hour before", "30 minutes before");
      
        // Cancelling the sheet returns no matching text, so no reminder is added; each label maps
        // to its minutes, for example "2 hours before" to 120.
        switch (action)
        {
          case "3 hours before":
            AddReminder(180);
            break;
          case "2 hours before":
            AddReminder(120);
            break;
          case "1 hour before":
            AddReminder(60);
            break;
          case "30 minutes before":
            AddReminder(30);
            break;
        }
      }
    }

    private async void AddReminder(int minutes)
    {
      try
      {
        // The alert time is the slot start minus the lead time: a 10:00 start with 120 minutes
        // gives 08:00, and if it is already 08:30 the user is told it is too close instead.
        var alertTime = SelectedSlot.StartTime.AddMinutes(minutes * -1);
        if (alertTime > DateTime.Now)
        {
          string minutesDesc = minutesDescription(minutes);
         
          var message = new LocalNotificationMessage
          {
            ServiceId = SelectedSlot.ServiceId,
            Title = "Silent Prayer",
            Message = "The time that you signed up for Silent Prayer is coming up in " + minutesDesc + ".",
            NameId = this.NameId,
            MinutesBefore = minutes,
            AlertTime = alertTime
          };
          // The notification is saved first to get its ID, and the alert is then scheduled under
          // that same ID so CancelNotification can later target it.
          var id = await _localNotificationPersistenceService.SaveLocalNotification(message);
          message.ID = id;
          LocalMessage = message;
          // The reminder shows as set only once it is stored, so a failed save leaves "remind me".
          HasReminder = true;
          DoesNotHaveReminder = false;
          ReminderMinutesBefore = minutes;
          RemindMeLabel = "reminder set for " + minutesDesc + " before";
          _notificationManager.SendNotification(message.ID, message.Title, message.Message, message.AlertTime);
        }
        else
          await _messageService.ShowAsync("Remind Me", "It is too close to the event to schedule an alert for this time.", "Close");
      }
      catch
      {
        // Any exception, including one from SendNotification after the reminder state was already
        // set, ends here with a generic error.
        await _messageService.ShowAsync("Error", "An error has occurred when trying to create the reminder.", "Close");
      }
    }

    private async void RemoveReminder()
    {
      try
      {
        // UI state is reset before the delete, so if the delete throws, the label already shows no
        // reminder while LocalMessage is kept. The scheduled alert is cancelled first.
        HasReminder = false;
        DoesNotHaveReminder = true;
        RemindMeLabel = "remind me";
        _notificationManager.CancelNotification(LocalMessage.ID);
        await _localNotificationPersistenceService.DeleteLocalNotification(LocalMessage.ID);
        LocalMessage = null;
      }
      catch
      {
        await _messageService.ShowAsync("Error", "An error has occurred when trying to cancel the reminder.", "Close");
      }
    }

		/// <summary>
		/// Builds text such as "1 hour and 30 minutes" for 90, "2 hours" for 120 and "30 minutes"
		/// for 30; above 59 minutes a zero minute part is left out, and the hour suffix is used
		/// only in that branch.
		/// </summary>
		private string minutesDescription(int minutes)
    {
      var hourSuffix = (minutes / 60) == 1 ? "" : "s";
      var minuteSuffix = (minutes % 60) == 1 ? "" : "s";
      if (minutes > 59)
      {
        var hours = (minutes / 60).ToString();
        var min = (minutes % 60).ToString();
        return hours + " hour" + hourSuffix + (min == "0" ? "" : " and " + min + " minute" + minuteSuffix);
      }
      else
      {
        return minutes.ToString() + " minute" + minuteSuffix;
      }
    }

    #endregion
    /// <summary>
    /// Only a sender that is an SsoCredentialManager with domain "VGR" updates NameId; a null
    /// sender is ignored, while any other sender type makes scm null and throws.
    /// </summary>
    private void SsoManager_SsoCredentialsChanged(object sender, EventArgs e)
    {
      App.Log.Information("Credentials have changed!");
      if (sender != null) {
        SsoCredentialManager scm = sender as SsoCredentialManager;
        if (scm.domain == "VGR")
        {
          NameId = scm.NameId;
        }
      }
    }
  }
}
