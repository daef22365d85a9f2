/*
 * Describes a bookable time range and derives its display state. A slot with equal start and end
 * counts as a waiting list. It is full once registrations reach capacity, so a capacity of zero is
 * always full and shows grey.
 */
using System;
using System.Xml.Serialization;
using SQLite;

namespace MimeTor.Models
{
    public class TimeSlot
    {
        public bool IsSelected = false; // quick internal access - no need to store in the DB

        public int TimeSlotId { get; set; }

        public int BtEventId { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public int Capacity { get; set; }

        public int RegistrationTotal { get; set; }

        public bool isWaitingList { get => StartTime == EndTime; }

        public bool IsFull { get => RegistrationTotal>= Capacity; }

        public string BackgroundColor {  get => (this.IsFull ? "#aaa" : "#e23d72"); }

        /// <summary>
        /// Selected slots show their icon at opacity 1; others hide it at 0.
        /// </summary>
        public int SelectedIconOpacity { get => (IsSelected ? 1 : 0); }

        public string DisplayTimeRange { get => DisplayStartTime + " - " + DisplayEndTime; }

        public string DisplayStartTime { get => StartTime.ToShortTimeString(); }

        public string DisplayEndTime { get => EndTime.ToShortTimeString(); }



    }
}
