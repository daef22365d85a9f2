using MimeTor.Api;
using System.Threading.Tasks;

namespace MimeTor.Services
{
    /// <summary>
    /// Reads a manifest from the content storage.
    /// </summary>
    public class BlobService : IBlobService
    {
        public async Task<T> GetBlobData<T>(string storageUrl, string manifestUrl, string sas)
        {
            return await ApiUtil.GetBlobFile<T>(storageUrl + manifestUrl, sas);
        }
    }
}
