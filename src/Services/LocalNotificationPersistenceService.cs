using System;
using MimeTor.Models;
using MimeTor.Data;
using System.Linq.Expressions;

using System.Threading.Tasks;

namespace MimeTor.Services
{
    /// <summary>
    /// Stores local reminder messages in the shared database, keyed by ID and looked up by service.
    /// </summary>
    public class LocalNotificationPersistenceService : ILocalNotificationPersistenceService
    {
        private IDatabaseService _databaseService;
        private BtContentDatabase _db;
        // Every method awaits the connection first, so none runs before _db is set.
        private Task _dbConnection;

        public LocalNotificationPersistenceService(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
            // Started from the constructor and not awaited, so _db stays null until the instance
            // arrives; a call made before that waits for it.
            _dbConnection = InitDbConnection();
        }

        private async Task InitDbConnection()
        {
            _db = await _databaseService.GetInstance();
        }

        public async Task DeleteLocalNotification(int Id)
        {
            await _dbConnection;
            await _db.DeleteItemAsync<LocalNotificationMessage>(n => n.ID == Id);
        }

        public async Task<int> SaveLocalNotification(LocalNotificationMessage message)
        {
            await _dbConnection;
            // Matches on ID, so a message whose ID already exists is saved over that row; an
            // insert sets the new ID on the message, which is returned.
            await _db.SaveItemAsync(message, n => n.ID == message.ID);
            return message.ID;
        }

        public async Task<LocalNotificationMessage> GetByServiceId(int serviceId)
        {
            await _dbConnection;
            // Returns one match for the service.
            return await _db.GetItemAsync<LocalNotificationMessage>(n => n.ServiceId == serviceId);
        }
    }
}
