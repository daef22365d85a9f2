// Part of the phone stand-in: local notifications (INotificationManager). A notice is scheduled
// for its time on the main thread; then NotificationReceived is raised with its title and message.
using System;
using MimeTor.Interfaces;
using MimeTor.Util;
using Xamarin.Forms;

namespace MimeTor.Phone
{
    public sealed class LocalNotifications : INotificationManager
    {
        public event EventHandler NotificationReceived;

        public void Initialize()
        {
        }

        public void SendNotification(int id, string title, string message, DateTime notifyTime)
        {
            var due = notifyTime - DateTime.Now;
            Device.StartTimer(due > TimeSpan.Zero ? due : TimeSpan.Zero, () =>
            {
                Console.WriteLine("notification " + id + ": " + title);
                NotificationReceived?.Invoke(this, new EventReminder { Title = title, Message = message });
                return false;
            });
        }
    }
}
