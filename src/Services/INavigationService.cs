/*
 * Page navigation keyed by page model type; MainPageModel passes the tapped Service as
 * navigationData.
 */
using MimeTor.PageModels.Base;
using System.Threading.Tasks;

namespace MimeTor.Services
{
    public interface INavigationService
    {
        Task NavigateToAsync<TPageModel>(object navigationData = null, bool setRoot = false) where TPageModel : PageModelBase;
        Task GoBackAsync();
        Task GoBackHomeAsync();
    }
}
