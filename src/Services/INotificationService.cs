/*
 * Reading, downloading and updating the notices that NotificationsPageModel lists.
 */
using MimeTor.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace MimeTor.Services
{
    public interface INotificationService
    {
        /// <summary>
        /// NotificationsPageModel awaits this between two reads of GetLatestNotificationsAsync and
        /// logs any failure.
        /// </summary>
        Task GetLatesNotificationsFromWebAsync();
        Task<ObservableCollection<Notification>> GetLatestNotificationsAsync(int recordCount);
        Task<ObservableCollection<Notification>> GetNotificationsAsync();
        void updateNotification(Notification n);
    }
}
