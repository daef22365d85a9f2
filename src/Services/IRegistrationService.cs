/*
 * Event registrations: listing them, finding one by service, fetching an account's history from
 * the web, saving with a message returned, and cancelling.
 */
using MimeTor.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace MimeTor.Services
{
    public interface IRegistrationService
    {
        Task<ObservableCollection<Registration>> GetAllRegistrations(int nameId = 0);
        Task<Registration> GetRegistrationByServiceId(int serviceId);
        Task GetRegistrationHistoryFromWeb(int nameId);
        Task<(bool success, string msg)> SaveRegistration(Registration reg);
        Task<bool> CancelRegistration(Registration r, int nameId);
    }
}
