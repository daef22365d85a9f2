/*
 * Looks up a BtEvent by its event id and returns it as a task.
 */
using MimeTor.Models;
using System.Threading.Tasks;

namespace MimeTor.Services
{
    public interface IBtEventService
    {
        Task<BtEvent> GetBtEvent(int eventId);
    }
}
