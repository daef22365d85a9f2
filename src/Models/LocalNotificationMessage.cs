/*
 * Stores one scheduled alert as an SQLite row with an auto-incremented ID, the service and name
 * ids, its text, alert time and minutes-before offset.
 */
using System;
using System.Runtime.CompilerServices;
using SQLite;
using Xamarin.Forms;

namespace MimeTor.Models
{
    public class LocalNotificationMessage
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int ServiceId { get; set; }
        public int NameId { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public int MinutesBefore { get; set; }
        public DateTime AlertTime { get; set; }
    }
}
