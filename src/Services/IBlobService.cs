/*
 * Typed reads of a storage file, as BlobService implements them.
 */
using System.Threading.Tasks;

namespace MimeTor.Services
{
    public interface IBlobService
    {
        Task<T> GetBlobData<T>(string storageUrl, string manifestUrl, string sas);
    }
}
