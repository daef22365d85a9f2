/*
 * Holds one event's title, summary, start and end times, type and publish fields, and its list of
 * time slots; it carries no logic.
 */
using System;
using System.Collections.Generic;

namespace MimeTor.Models
{
    public class BtEvent
    {
        public int BtEventId {get; set;}
        public String Title {get; set;}
        public String Summary {get; set;}
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int BtEventTypeId { get; set; }
        public int PublishStatus { get; set; }
        public DateTime PublishDate { get; set; }
        public List<TimeSlot> TimeSlots { get; set; }

}
}
