/*
 * Keeps the local registration table in step with the event API. Every method first awaits the
 * database instance requested in the constructor. GetRegistrationHistoryFromWeb rebuilds the local
 * set from the server's list, deleting rows the server no longer has along with their local
 * notification messages. SaveRegistration and CancelRegistration change the local table only after
 * the server reports success.
 */
using System;
using MimeTor.Data;
using MimeTor.Api;
using MimeTor.Models;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace MimeTor.Services
{
    public class RegistrationService : IRegistrationService
    {
        private IDatabaseService _databaseService;
        private BtContentDatabase _db = null;
        // Every method awaits the connection first, so none runs before _db is set.
        private Task _dbConnection;
        public RegistrationService(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
            _dbConnection = InitDbConnection();
        }

        private async Task InitDbConnection()
        {
            _db = await _databaseService.GetInstance();
        }

        public async Task<ObservableCollection<Registration>> GetAllRegistrations(int nameId = 0)
        {
            await _dbConnection;
            // A nameId of 0 or less returns an empty collection without querying.
            if (nameId > 0)
                return new ObservableCollection<Registration>(await _db.GetItemsAsync<Registration>(x => x.NameId == nameId));
            else
                return new ObservableCollection<Registration>();
        }

        public async Task<Registration> GetRegistrationByServiceId(int serviceId)
        {
            await _dbConnection;
            return await _db.GetItemAsync<Registration>(s => s.ServiceId == serviceId);
        }

        public async Task GetRegistrationHistoryFromWeb(int nameId)
        {
            await _dbConnection;
            string baseUrl = ApiConstants.ApiServerUrl;
            string url = String.Format(ApiConstants.ApiPrimaryEventRegistationGetByAccountId, nameId);
            var data = await ApiUtil.CallApiGET<List<Registration>>(baseUrl + url);
            var currRegList = await _db.GetItemsAsync<Registration>();
            // When the API returns null, nothing is matched, so every local row is left in
            // currRegList and deleted below. For example, 3 stored rows and a null reply leave 0
            // rows.
            if (data != null)
            {
                foreach (Registration regItem in data)
                {
                    // Each server item removes at most one local row with the same BtEventId. When
                    // none matches, si is null and nothing is removed.
                    var si = currRegList.Where(x => x.BtEventId == regItem.BtEventId).FirstOrDefault();
                    currRegList.Remove(si);
                    // Saved against ServiceId, so a row already stored for that service is written
                    // over.
                    await _db.SaveItemAsync<Registration>(regItem, x => x.ServiceId == regItem.ServiceId);
                }
            }

            // The rows left are those the server did not return. Deleting by ServiceId also clears
            // the LocalNotificationMessage rows for that service.
            foreach (Registration item in currRegList)
            {
                await _db.DeleteItemAsync<Registration>(x => x.ServiceId == item.ServiceId);
                await _db.DeleteItemAsync<LocalNotificationMessage>(x => x.ServiceId == item.ServiceId);
            }
        }


        public async Task<(bool success, string msg)> SaveRegistration(Registration reg)
        {
            await _dbConnection;
            string baseUrl = ApiConstants.ApiServerUrl;
            string url = String.Format(ApiConstants.ApiPrimaryEventRegistrationEndpoint, reg.TimeSlotId, reg.NameId, reg.Participants);
            string res = await ApiUtil.PostData(baseUrl, url, new { }, true);

            // Only an exact "success" stores the registration. The other replies are compared
            // lowercased with their surrounding quote characters, so a quoted "Already Registered"
            // still matches.
            if (res == "success")
            {
                await _db.SaveItemAsync<Registration>(reg, x => x.ServiceId == reg.ServiceId);
                return (true, "success");
            }
            else if (res.ToLower() == "\"already registered\"")
            {
                // Counted as success, though no local row is written for it.
                return (true, "Already registered for this event.");
            }
            else if (res.ToLower() == "\"too full\"")
            {
                return (false, "The selected time slot is too full. Please try another time.");
            }
            else
            {
                return (false, "An unknown error occurred.");
            }
        }

        public async Task<bool> CancelRegistration(Registration r, int nameId)
        {
            await _dbConnection;
            string baseUrl = ApiConstants.ApiServerUrl;
            string url = String.Format(ApiConstants.ApiPrimaryEventUnRegisterEndpointByTimeSlotNameId, r.TimeSlotId, nameId);
            bool deleted = await ApiUtil.DeleteData(baseUrl, url, new { });

            // The local row is removed, by ServiceId, only when the server delete succeeded.
            if (deleted)
                await _db.DeleteItemAsync<Registration>(x => x.ServiceId == r.ServiceId);

            return deleted;
        }
    }
}
