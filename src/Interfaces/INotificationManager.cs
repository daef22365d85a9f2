using System;

namespace MimeTor.Interfaces
{
    /// <summary>
    /// The platform's local notifications, got from DependencyService. NotificationReceived is
    /// raised with an EventReminder when a scheduled notice comes due, unless it was cancelled by
    /// its id.
    /// </summary>
    public interface INotificationManager
    {
        event EventHandler NotificationReceived;

        void Initialize();

        void SendNotification(int id, string title, string message, DateTime notifyTime);

        void CancelNotification(int id);
    }
}
