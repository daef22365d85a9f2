/*
 * Hands out the content database by awaiting the static Instance task on BtContentDatabase.
 */
using System;
using MimeTor.Data;
using System.Net.Http;

using System.Threading.Tasks;

namespace MimeTor.Services
{
    public class DatabaseService : IDatabaseService
    {
        public async Task<BtContentDatabase> GetInstance()
        {
            return await BtContentDatabase.Instance;
        }
    }
}
