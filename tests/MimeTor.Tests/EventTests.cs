/*
 * Drives event registration through the phone's screen text: opening the registration page from
 * the prayer service's announcement, choosing seats and a time slot, the waiting-list offer when
 * seats outrun the slots, reminders, cancellation and the API's own answers. Most tests begin with
 * OpenRegistration or Register, which chain Start, the announcement, sign-in and the detail page,
 * so a change to any of those screens affects every test here. Slot and Seats read values back out
 * of the rendered screen by line position, so they depend on the line order of the EventDetail
 * page.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MimeTor.Models;
using MimeTor.Services;
using Xunit;

namespace MimeTor.Tests
{
    public class EventTests : AppTest
    {
        /// <summary>
        /// Signs in on the prayer service's announcement, which opens the registration page.
        /// </summary>
        string OpenRegistration()
        {
            Start();
            // The Sign In link on the announcement points at a login route. After it is tapped,
            // EventDetail arrives only once sign-in finishes, so it is waited for rather than
            // taken from the tap.
            Assert.Contains("link Sign In -> login::", Phone.Do("tap Silent Prayer"));
            Phone.Do("tap link Sign In");
            return Phone.WaitFor("== EventDetail");
        }

        /// <summary>
        /// Slot lines follow the line that starts with Please select. Index 0 is the first slot, so
        /// Slot(screen, 1) skips the heading and one slot and returns the second.
        /// </summary>
        static string Slot(string screen, int index = 0) =>
            Lines(screen).SkipWhile(l => !l.StartsWith("Please select")).Skip(1 + index).First();

        /// <summary>
        /// The seat count is the line right after the lone '-' button line, so a screen showing '-'
        /// then '3' gives "3".
        /// </summary>
        static string Seats(string screen) => Lines(screen).SkipWhile(l => l != "-").Skip(1).First();

        /// <summary>
        /// Seats start at one and each tap on + adds one, so Register(3) taps + twice. The slot
        /// label is read from the page as first opened, so it must still match the current screen.
        /// </summary>
        string Register(int seats, int slot = 0)
        {
            var page = OpenRegistration();
            for (var i = 1; i < seats; i++)
                Phone.Do("tap +");
            Phone.Do("tap " + Slot(page, slot));
            return Phone.Do("tap Submit");
        }

        [Fact]
        public void RegistrationListsTheSlotsWithoutTheWaitingListAndRegisters()
        {
            var page = OpenRegistration();
            Assert.StartsWith("== EventDetail", page);
            // The slots are the lines between the Please select heading and Submit. Exactly two
            // are expected, so the waiting list is not offered as a slot.
            var slots = Lines(page).SkipWhile(l => !l.StartsWith("Please select")).Skip(1).TakeWhile(l => l != "Submit").ToList();
            Assert.Equal(2, slots.Count);

            var receipt = Register(3);
            Assert.StartsWith("== RegistrationReceipt", receipt);
            Assert.Contains("YOUR 3 SPOTS ARE RESERVED", receipt);
            Assert.Contains("AT THE MIMETOR", receipt);
        }

        [Fact]
        public void SeatsStayBetweenOneAndFifteenAndASlotMustBeChosen()
        {
            OpenRegistration();
            // Tapping - at the starting one seat must leave it at 1, the lower bound.
            Assert.Equal("1", Seats(Phone.Do("tap -")));
            for (var i = 0; i < 15; i++)
                Phone.Do("tap +");
            // This is the sixteenth tap of + from 1, which would reach 17 unclamped, so seeing 15
            // shows the upper bound holds.
            Assert.Equal("15", Seats(Phone.Do("tap +")));
            for (var i = 0; i < 5; i++)
                Phone.Do("tap -");

            // Five taps of - brought the seats to 10, but no slot was chosen, so Submit must raise
            // the time-slot alert instead of registering.
            Assert.Contains("alert: Issue Completing Registration: Please choose a time slot.", Phone.Do("tap Submit"));
        }

        [Fact]
        public void MoreSeatsThanAnySlotHoldsOfferTheWaitingList()
        {
            OpenRegistration();
            // Twelve taps raise the seats from 1 to 13, more than any slot here holds, so Submit
            // offers the waiting list.
            for (var i = 1; i < 13; i++)
                Phone.Do("tap +");
            Assert.Contains("alert: Waiting List:", Phone.Do("tap Submit"));
            // The waiting-list registration is sent to the API before the receipt opens.
            Phone.Do("answer Yes");
            var receipt = Phone.WaitFor("== RegistrationReceipt");
            Assert.StartsWith("== RegistrationReceipt", receipt);
            // The receipt must mark the waiting list and must not claim reserved spots.
            Assert.Contains("WAITING LIST", receipt);
            Assert.DoesNotContain("SPOTS ARE RESERVED", receipt);
        }

        [Fact]
        public async Task ASlotFilledMeanwhileGetsTheWaitingListOfferAfterTheFailedSave()
        {
            var page = OpenRegistration();
            // Five taps make six seats. The slot is chosen while it still looks open, so only the
            // save can find it full.
            for (var i = 1; i < 6; i++)
                Phone.Do("tap +");
            Phone.Do("tap " + Slot(page));
            // Other members take every seat while the page is open.
            using (var api = new HttpClient())
            {
                // These posts go straight to the API server that AppTest points the app at, so the
                // app's later save meets the filled slots.
                var url = Environment.GetEnvironmentVariable("MIMETOR_API_URL");
                (await api.PostAsync(url + "/api/registrations/5011/9001/6", null)).EnsureSuccessStatusCode();
                (await api.PostAsync(url + "/api/registrations/5012/9002/12", null)).EnsureSuccessStatusCode();
            }
            Phone.Do("tap Submit");
            // The offer appears only after the failed save returns, so it is waited for.
            Assert.Contains("alert: Waiting List:", Phone.WaitFor("alert: Waiting List:"));
            Phone.Do("answer Yes");
            Assert.Contains("WAITING LIST", Phone.WaitFor("WAITING LIST"));
        }

        [Fact]
        public void AnEventWithoutAWaitingListRefusesMoreSeatsThanItsSlotsHold()
        {
            Start();
            // The stored Spring Communion is past; the pulled one, upcoming, comes with the new service.
            Phone.Do("pull");
            // Waiting for the new service's title makes sure the pull has finished before the
            // updated event is tapped.
            Phone.WaitFor("The Well Beside The Road");
            Phone.Do("tap Spring Communion");
            Phone.Do("tap link Sign In");
            Phone.WaitFor("== EventDetail");
            // Twelve taps make 13 seats for an event with no waiting list. Submit must refuse
            // them, and closing the alert must keep the member on the detail page.
            for (var i = 1; i < 13; i++)
                Phone.Do("tap +");
            var refused = Phone.Do("tap Submit");
            Assert.Contains("alert: Issue Completing Registration: There are no time slots available", refused);
            Assert.StartsWith("== EventDetail", Phone.Do("answer Close"));
        }

        [Fact]
        public void AMemberAlreadyRegisteredGetsTheReceiptFromTheAnnouncement()
        {
            // After two seats are registered, returning through the announcement must skip
            // EventDetail and open the receipt directly.
            Register(2);
            Phone.Do("tap Close");
            Phone.Do("tap Silent Prayer");
            Phone.Do("tap link Sign In");
            var receipt = Phone.WaitFor("== RegistrationReceipt");
            Assert.StartsWith("== RegistrationReceipt", receipt);
            Assert.Contains("YOUR 2 SPOTS ARE RESERVED", receipt);

            var announcement = Phone.Do("tap View Announcement");
            Assert.StartsWith("== EventAnnouncement", announcement);
            // Once the member is registered, the announcement no longer offers Sign In.
            Assert.DoesNotContain("Sign In", announcement);
            // A go command with this custom-scheme address must reach the app launcher, which
            // prints a launch line into Printed.
            Phone.Do("go thetable://58-0302M");
            Assert.Contains("launch thetable://58-0302M", Printed.ToString());
        }

        [Fact]
        public async Task RemindersAreRefusedTooCloseToTheStartAndOtherwiseStoredAndScheduled()
        {
            // The second slot starts two hours after the server.
            Register(1, slot: 1);
            Phone.Do("tap remind me");
            // The second slot starts two hours out, so three hours before it is already past and
            // the reminder is refused.
            Assert.Contains("It is too close to the event", Phone.Do("answer 3 hours before"));
            Phone.Do("answer Close");

            Phone.Do("tap remind me");
            // The reminder shows as set once it is stored.
            Phone.Do("answer 1 hour before");
            Assert.Contains("reminder set for 1 hour before", Phone.WaitFor("reminder set for 1 hour before"));
            // The stored alert time must be the slot start minus 60 minutes; for a slot starting
            // at 20:00 it would be 19:00.
            var reminder = await Resolve<ILocalNotificationPersistenceService>().GetByServiceId(104);
            var slot = (await Resolve<IRegistrationService>().GetRegistrationByServiceId(104)).StartTime;
            Assert.Equal(slot.AddMinutes(-60), reminder.AlertTime);
            Assert.Equal("The time that you signed up for Silent Prayer is coming up in 1 hour.", reminder.Message);

            Phone.Do("tap reminder set");
            // Removing the reminder must both restore the remind me button and delete the stored
            // reminder.
            Assert.Contains("remind me", Phone.Do("answer Remove Reminder"));
            Assert.Null(await Resolve<ILocalNotificationPersistenceService>().GetByServiceId(104));

            // A second reminder is stored under a new ID and removed under that ID too.
            Phone.Do("tap remind me");
            Phone.Do("answer 1 hour before");
            Phone.WaitFor("reminder set");
            Phone.Do("tap reminder set");
            Phone.Do("answer Remove Reminder");
            Assert.Null(await Resolve<ILocalNotificationPersistenceService>().GetByServiceId(104));
        }

        [Fact]
        public void OnlyTheReminderStillSetIsDeliveredAndOnlyOnce()
        {
            // The first slot starts 31 minutes after the server, so its reminder 30 minutes before
            // comes due a minute after it.
            var clock = Stopwatch.StartNew();
            Register(1);
            Phone.Do("tap remind me");
            Phone.Do("answer 30 minutes before");
            Phone.WaitFor("reminder set");
            // The first reminder is still set when the reservation is cancelled, so its delivery
            // must be dropped along with the reservation.
            Phone.Do("tap Cancel Reservation");
            Phone.Do("answer Yes");
            Phone.WaitFor("successfully cancelled");
            Phone.Do("answer Close");

            Phone.Do("tap Silent Prayer");
            Phone.Do("tap link Sign In");
            Phone.Do("tap " + Slot(Phone.WaitFor("== EventDetail")));
            Phone.Do("tap Submit");
            Phone.WaitFor("== RegistrationReceipt");
            Phone.Do("tap remind me");
            Phone.Do("answer 30 minutes before");
            Phone.WaitFor("reminder set");
            // The second registration's reminder is set and then removed, so it must not fire
            // either.
            Phone.Do("tap reminder set");
            Phone.Do("answer Remove Reminder");
            Phone.Do("tap Close");

            Phone.Do("tap Silent Prayer");
            Phone.Do("tap link Sign In");
            Phone.WaitFor("== RegistrationReceipt");
            // Only this third reminder stays set, and it is the one expected to be delivered.
            Phone.Do("tap remind me");
            Phone.Do("answer 30 minutes before");
            Assert.Contains("reminder set for 30 minutes before", Phone.WaitFor("reminder set for 30 minutes before"));
            Phone.Do("tap Close");

            // Waiting until 65 seconds after the clock started gives the roughly 60-second due
            // time a few seconds of slack. If the steps already took 70 seconds, Math.Max makes
            // the wait 0.
            Phone.Do("wait " + Math.Max(0, 65 - (int)clock.Elapsed.TotalSeconds));
            // Exactly one notification line may appear in Printed across all three reminders.
            Assert.Single(Lines(Printed.ToString()), l => l.StartsWith("notification "));
            Assert.Contains("alert: Silent Prayer: The time that you signed up", Phone.Screen());
            // Closing the delivered alert must leave no second alert behind.
            Assert.DoesNotContain("alert:", Phone.Do("answer Close"));
        }

        [Fact]
        public void CancellingTheReservationFreesTheSeatsAndGoesHome()
        {
            Register(3);
            Phone.Do("tap Cancel Reservation");
            Assert.Contains("successfully cancelled", Phone.Do("answer Yes"));
            Assert.StartsWith("== MainPage", Phone.Do("answer Close"));

            // Registering three seats again right after cancelling shows that the cancellation
            // freed them.
            Assert.Contains("YOUR 3 SPOTS ARE RESERVED", Register(3));
        }

        [Fact]
        public async Task TheApiAnswersRegisteredAlreadyRegisteredAndTooFull()
        {
            Start();
            var registrations = Resolve<IRegistrationService>();
            var slot = new TimeSlot { TimeSlotId = 5011, BtEventId = 501 };
            // Saving the same registration twice must succeed both times, the second with the
            // already-registered message. A different member then asks for five seats in the same
            // slot and must be refused.
            Assert.Equal((true, "success"), await registrations.SaveRegistration(new Registration(slot, 104, 2, 4711, RegistrationStatus.Registered)));
            Assert.Equal((true, "Already registered for this event."), await registrations.SaveRegistration(new Registration(slot, 104, 2, 4711, RegistrationStatus.Registered)));
            var full = await registrations.SaveRegistration(new Registration(slot, 104, 5, 4712, RegistrationStatus.Registered));
            Assert.False(full.success);
            Assert.StartsWith("The selected time slot is too full", full.msg);
        }
    }
}
