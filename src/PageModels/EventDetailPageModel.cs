/*
 * Drives the event detail screen: it loads the event behind a Service passed in on navigation,
 * lets the user pick a time slot and a seat count, and submits a registration. InitializeAsync has
 * to run before the commands are used, because LoadEvent fills EventItem and sets aside the
 * waiting-list slot that SubmitRegistration falls back to. Setters go through SetProperty so bound
 * views refresh. NameId arrives through SsoManager credential-change events rather than
 * navigation. A registration attempt ends on the receipt page or in a dialog from the message
 * service.
 */
using MimeTor.Data;
using MimeTor.Models;
using MimeTor.PageModels.Base;
using MimeTor.Services;
using MimeTor.Sso;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MimeTor.PageModels
{
    public class EventDetailPageModel : PageModelBase
    {
        bool _isLoggedIn;
        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            set { SetProperty(ref _isLoggedIn, value); }
        }

        /// <summary>
        /// Stored on every Registration built here; it stays 0 until a credential change for the
        /// VGR domain sets it.
        /// </summary>
        int _nameId = 0;
        public int NameId
        {
            get { return _nameId; }
            set { SetProperty(ref _nameId, value); }
        }

        Service _serviceItem;
        public Service ServiceItem
        {
            get { return _serviceItem; }
            set { SetProperty(ref _serviceItem, value); }
        }

        BtEvent _eventItem;
        public BtEvent EventItem
        {
            get { return _eventItem; }
            set { SetProperty(ref _eventItem, value); }
        }

        /// <summary>
        /// Waiting-list slot that LoadEvent takes out of EventItem.TimeSlots, so it is never listed
        /// as a choice or counted in room checks; SubmitRegistration uses it only when no regular
        /// slot fits the request.
        /// </summary>
        TimeSlot _waitingListSlot;
        TimeSlot _selectedSlot;
        public TimeSlot SelectedSlot
        {
            get { return _selectedSlot; }
            set { SetProperty(ref _selectedSlot, value); }
        }

        /// <summary>
        /// Starts at 1 and is kept between 1 and 15 by the seat commands.
        /// </summary>
        int _seatsRequested = 1;
        public int SeatsRequested
        {
            get { return _seatsRequested; }
            set { SetProperty(ref _seatsRequested, value); }
        }

        string _registrationStatusText;
        public string RegistrationStatusText
        {
            get { return _registrationStatusText; }
            set { SetProperty(ref _registrationStatusText, value); }
        }

        ICommand _addSeatsCommand;
        public ICommand AddSeatsCommand
        {
            get { return _addSeatsCommand; }
            set { SetProperty(ref _addSeatsCommand, value); }
        }

        ICommand _subtractSeatsCommand;
        public ICommand SubtractSeatsCommand
        {
            get { return _subtractSeatsCommand; }
            set { SetProperty(ref _subtractSeatsCommand, value); }
        }

        ICommand _submitRegistrationCommand;
        public ICommand SubmitRegistrationCommand
        {
            get { return _submitRegistrationCommand; }
            set { SetProperty(ref _submitRegistrationCommand, value); }
        }

        ICommand _closeServiceDetailCommand;
        public ICommand CloseServiceDetailCommand
        {
            get { return _closeServiceDetailCommand; }
            set { SetProperty(ref _closeServiceDetailCommand, value); }
        }

        ICommand _selectedTimeSlotChangedCommand;
        public ICommand SelectedTimeSlotChangedCommand
        {
            get { return _selectedTimeSlotChangedCommand; }
            set { SetProperty(ref _selectedTimeSlotChangedCommand, value); }
        }

        INavigationService _navigationService;
        IRegistrationService _registrationService;
        IBtEventService _btEventService;
        IMessageService _messageService;

        public EventDetailPageModel(
            INavigationService navigationService,
            IRegistrationService registrationService,
            IBtEventService btEventService,
            IMessageService messageService)
        {
            _navigationService = navigationService;
            _registrationService = registrationService;
            _btEventService = btEventService;
            _messageService = messageService;

            AddSeatsCommand = new Command(AddSeats);
            SubtractSeatsCommand = new Command(SubtractSeats);
            SubmitRegistrationCommand = new Command(SubmitRegistration);
            CloseServiceDetailCommand = new Command(CloseServiceDetail);
            SelectedTimeSlotChangedCommand = new Command(SelectedTimeSlotChanged);

            // This handler is the only place NameId gets set.
            SsoManager.SsoCredentialsChanged += SsoManager_SsoCredentialsChanged;
            SsoManager.UpdateVgrLoginStatus(false);
        }

        public override async Task InitializeAsync(object navigationData = null)
        {
            // A non-Service argument gives null here; LoadEvent reads ServiceItem.EventId, so this
            // assignment must come first.
            ServiceItem = navigationData as Service;
            await LoadEvent();

            await base.InitializeAsync(navigationData);
        }

        private async Task LoadEvent()
        {
            // A missing EventId becomes 0, which skips the fetch and leaves EventItem as it was.
            var eventId = ServiceItem.EventId.GetValueOrDefault();
            // Cleared on every load, so a slot picked before a reload has to be chosen again.
            SelectedSlot = null;

            if (eventId > 0)
            {
                var eventItem = await _btEventService.GetBtEvent(ServiceItem.EventId.GetValueOrDefault());
                // Only the first waiting-list slot is taken out of the list.
                var waitingList = eventItem.TimeSlots.FirstOrDefault(x => x.isWaitingList);
                if (waitingList != null)
                {
                    eventItem.TimeSlots.Remove(waitingList);
                    _waitingListSlot = waitingList;
                }

                // Going through null makes EventItem change twice, so views bound to it re-read
                // the event.
                EventItem = null;
                EventItem = eventItem;
            }
        }

        void AddSeats(object sender)
        {
            // Capped at 15: from 15, adding leaves 15.
            SeatsRequested = Math.Min(SeatsRequested + 1,15);
        }

        void SubtractSeats(object sender)
        {
            // Floor of 1: from 1, subtracting leaves 1, so no request asks for zero seats.
            SeatsRequested = Math.Max(SeatsRequested - 1,1);
        }

        void SelectedTimeSlotChanged(object sender)
        {
            var slot = sender as TimeSlot;
            SelectedSlot = slot;

            var timeSlots = EventItem.TimeSlots;
            // Every slot is cleared first so that only the tapped one ends with IsSelected true.
            timeSlots.ForEach(t =>
            {
                t.IsSelected = false;
            });
            // The tapped slot has to be an element of EventItem.TimeSlots for this index to be
            // usable.
            var index = timeSlots.IndexOf(slot);
            timeSlots[index].IsSelected = true;

            var eventItem = EventItem;
            eventItem.TimeSlots = timeSlots;
            // The same event and list are assigned back; the null step makes bindings redraw the
            // IsSelected flags.
            EventItem = null;
            EventItem = eventItem;
        }

        private async void SubmitRegistration(object sender)
        {
            RegistrationStatusText = "";

            // A slot has room when Capacity minus RegistrationTotal is at least SeatsRequested,
            // e.g. capacity 20 with 17 taken fits 3 seats but not 4. This check and the next span
            // all regular slots, so a selected slot that is itself full still goes on to
            // SaveRegistration while another slot has room.
            if (SelectedSlot == null && EventItem.TimeSlots.Any(x => (x.Capacity - x.RegistrationTotal) >= SeatsRequested))
            {
                await _messageService.ShowAsync("Issue Completing Registration", "Please choose a time slot.", "Close");

                return;
            }

            //Ensure that there is space still for the registration
            if (!EventItem.TimeSlots.Any(x => (x.Capacity - x.RegistrationTotal) >= SeatsRequested))
            {
                // Without a waiting list there is nothing to offer, so the request is refused.
                if (_waitingListSlot == null)
                {
                    await _messageService.ShowAsync("Issue Completing Registration", "There are no time slots available for the amount of seats you have requested.", "Close");
                    return;
                }
                var joinWaitlist = await _messageService.ShowConfirmationAsync("Waiting List", "There are no time slots available for the amount of seats you have requested. Would you like to be added to the waiting list for this service?", "Yes", "No");
                if (joinWaitlist)
                {
                    // Accepting replaces the user's choice with the waiting-list slot; declining
                    // ends without saving.
                    SelectedSlot = _waitingListSlot;
                }
                else
                {
                    return;
                }
            }

            // Status is Registered even for the waiting-list slot; NameId is 0 unless VGR
            // credentials have arrived.
            var registration = new Registration(SelectedSlot, ServiceItem.ServiceId, SeatsRequested, NameId, RegistrationStatus.Registered);
            // Item1 reports success; Item2 is the text shown to the user when the save fails.
            var regSuccess = await _registrationService.SaveRegistration(registration);

            if (regSuccess.Item1)
            {
                await _navigationService.NavigateToAsync<RegistrationReceiptPageModel>(registration, false);
            }
            else
            {
                // After a failed save, a stored Registration with this event's BtEventId is taken
                // to mean the user is already registered, and its receipt is shown instead of an
                // error.
                registration = await (await BtContentDatabase.Instance).GetItemAsync<Registration>(t => t.BtEventId == EventItem.BtEventId);
                if (registration != null)
                {
                    await _navigationService.NavigateToAsync<RegistrationReceiptPageModel>(registration, false);
                }
                else
                {
                    // Awaited, so the availability check below reads the event as it is now.
                    await LoadEvent();

                    // These counts come from the reload. A slot that still has room means the
                    // failure had another cause, so the service's message is shown; no room means
                    // the slots filled up in the meantime.
                    if (EventItem.TimeSlots.Any(x => (x.Capacity - x.RegistrationTotal) >= SeatsRequested))
                    {
                        await _messageService.ShowAsync("Issue Completing Registration", regSuccess.Item2, "Close");
                    }
                    else if (_waitingListSlot != null)
                    {
                        var joinWaitlist = await _messageService.ShowConfirmationAsync("Waiting List", "There are no time slots available for the amount of seats you have requested. Would you like to be added to the waiting list for this service?", "Yes", "No");
                        if (joinWaitlist)
                        {
                            // Saved at once with the waiting-list slot, without the earlier
                            // checks; SelectedSlot was already cleared by LoadEvent.
                            var waitlistRegistration = new Registration(_waitingListSlot, ServiceItem.ServiceId, SeatsRequested, NameId, RegistrationStatus.Registered);
                            var waitlistSuccess = await _registrationService.SaveRegistration(waitlistRegistration);
                            if (waitlistSuccess.Item1)
                            {
                                await _navigationService.NavigateToAsync<RegistrationReceiptPageModel>(waitlistRegistration, false);
                            }
                            else
                            {
                                await _messageService.ShowAsync("Issue Completing Registration", waitlistSuccess.Item2, "Close");
                            }
                        }
                    }
                }
            }            
        }

        void CloseServiceDetail(object sender)
        {
            _navigationService.GoBackAsync();
        }

        private void SsoManager_SsoCredentialsChanged(object sender, EventArgs e)
        {
            App.Log.Information("Credentials have changed!");

            // The sender is expected to be the SsoCredentialManager whose credentials changed; a
            // null sender is ignored.
            if (sender == null)
                return;
            var cred = sender as SsoCredentialManager;
            // Only credentials for the VGR domain set NameId; other domains leave the current
            // value.
            if(cred.domain == "VGR")
            {
                NameId = cred.NameId;
            }            
        }
    }
}
