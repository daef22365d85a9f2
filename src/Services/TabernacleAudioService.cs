using MimeTor.Data;
using MimeTor.Models;
using System.Collections.Generic;

using System.Threading.Tasks;

namespace MimeTor.Services
{
    /// <summary>
    /// Reads stored service audio from the local database.
    /// </summary>
    public class TabernacleAudioService : ITabernacleAudioService
    {
        private IDatabaseService _databaseService;
        private BtContentDatabase _db;
        // Every method awaits the connection first, so none runs before _db is set.
        private Task _dbConnection;

        public TabernacleAudioService(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
            _dbConnection = InitDbConnection();
        }

        private async Task InitDbConnection()
        {
            // Runs without being awaited; GetByServiceId waits for it.
            _db = await _databaseService.GetInstance();
        }

        public async Task<List<TabernacleAudio>> GetByServiceId(int serviceId)
        {
            await _dbConnection;
            // Every audio entry stored for the service.
            return await _db.GetItemsAsync<TabernacleAudio>(x => x.ServiceId == serviceId);
        }
    }
}
