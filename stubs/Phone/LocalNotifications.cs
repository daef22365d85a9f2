// Part of the phone stand-in: local notifications (INotificationManager). A notice is scheduled
// for its time on the main thread; then NotificationReceived is raised with its title and message,
// unless the notice was cancelled by its id before then.
using System;
using System.Collections.Generic;
using MimeTor.Interfaces;
using MimeTor.Util;
using Xamarin.Forms;

namespace MimeTor.Phone
{
    public sealed class LocalNotifications : INotificationManager
    {
        // The notice scheduled under each id; a newer notice under the same id replaces it.
        readonly Dictionary<int, object> scheduled = new Dictionary<int, object>();

        public event EventHandler NotificationReceived;

        public void Initialize()
        {
        }

        public void SendNotification(int id, string title, string message, DateTime notifyTime)
        {
            var notice = new object();
            scheduled[id] = notice;
            var due = notifyTime - DateTime.Now;
            Device.StartTimer(due > TimeSpan.Zero ? due : TimeSpan.Zero, () =>
            {
                if (!scheduled.TryGetValue(id, out var current) || current != notice)
                    return false;
                scheduled.Remove(id);
                Console.WriteLine("notification " + id + ": " + title);
                NotificationReceived?.Invoke(this, new EventReminder { Title = title, Message = message });
                return false;
            });
        }

        public void CancelNotification(int id)
        {
            scheduled.Remove(id);
        }
    }
}
