/*
 * Saves LocalNotificationMessage records, which gives back an int, finds them by service id and
 * deletes them by id.
 */
using MimeTor.Models;
using System.Threading.Tasks;

namespace MimeTor.Services
{
    public interface ILocalNotificationPersistenceService
    {
        Task DeleteLocalNotification(int Id);
        Task<int> SaveLocalNotification(LocalNotificationMessage message);
        Task<LocalNotificationMessage> GetByServiceId(int serviceId);
    }
}
