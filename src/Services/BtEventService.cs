/*
 * Fetches one event by id. The event URL template is formatted with eventId, appended to the
 * server base URL, sent as a GET and deserialised into a BtEvent.
 */
using System;
using MimeTor.Models;
using MimeTor.Api;

using System.Threading.Tasks;

namespace MimeTor.Services
{
    public class BtEventService : IBtEventService
    {
        public async Task<BtEvent> GetBtEvent(int eventId)
        {
            return await ApiUtil.CallApiGET<BtEvent>(ApiConstants.ApiServerUrl + String.Format(ApiConstants.ApiPrimaryEventUrl, eventId));
        }

    }
}
