/*
 * Lists the TabernacleAudio items of a service, by its id.
 */
using MimeTor.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MimeTor.Services
{
    public interface ITabernacleAudioService
    {
        Task<List<TabernacleAudio>> GetByServiceId(int serviceId);
    }
}
