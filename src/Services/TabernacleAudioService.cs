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

        public TabernacleAudioService(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
            InitDbConnection();
        }

        private async void InitDbConnection()
        {
            // Runs without being awaited; GetByServiceId fails while _db is still null.
            _db = await _databaseService.GetInstance();
        }

        public async Task<List<TabernacleAudio>> GetByServiceId(int serviceId)
        {
            // Every audio entry stored for the service.
            return await _db.GetItemsAsync<TabernacleAudio>(x => x.ServiceId == serviceId);
        }
    }
}
