/*
 * Gives the content database, a BtContentDatabase, as a task.
 */
using MimeTor.Data;
using System.Threading.Tasks;

namespace MimeTor.Services
{
    public interface IDatabaseService
    {
        Task<BtContentDatabase> GetInstance();
    }
}
