/*
 * A stored reservation that snapshots a time slot's fields plus who booked it, how many seats and
 * its status. ServiceId is the primary key, so the table holds at most one registration per
 * service.
 */
using SQLite;

namespace MimeTor.Models
{
    public class Registration : TimeSlot
    {
        [PrimaryKey]
        public int ServiceId { get; set; }

        public int Participants { get; set; }

        public RegistrationStatus RegStatus { get; set; }

        public int NameId { get; set; }

        string _registraitonMessage = "YOUR {0} {1} RESERVED";

        public Registration() { }

        public Registration(TimeSlot slot, int serviceId, int participants, int nameId, RegistrationStatus status) 
        {
            this.TimeSlotId = slot.TimeSlotId;
            this.BtEventId = slot.BtEventId;
            this.StartTime = slot.StartTime;
            this.EndTime = slot.EndTime;
            this.Capacity = slot.Capacity;
            this.RegistrationTotal = slot.RegistrationTotal;
            this.ServiceId = serviceId;
            this.Participants = participants;
            this.NameId = nameId;
            this.RegStatus = status;
        }

        /// <summary>
        /// Fills the template: 1 participant gives "YOUR SPOT IS RESERVED", 4 give "YOUR 4 SPOTS
        /// ARE RESERVED", and 0 also takes the plural form.
        /// </summary>
        public string RegisteredSeatsDisplay
        { 
            get
            {
                if (Participants == 1)
                {
                    return string.Format(_registraitonMessage, "SPOT", "IS");
                }
                else
                {
                    return string.Format(_registraitonMessage, Participants.ToString() +  " SPOTS", "ARE");
                }
            }
        }

    }
}
