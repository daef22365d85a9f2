/*
 * Dialogs shown to the user: action sheets, alerts and yes/no confirmations, each awaited.
 */
using Xamarin.Forms;
using System.Threading.Tasks;

namespace MimeTor.Services
{
    public interface IMessageService
    {
        /// <summary>
        /// Gives the chosen button's text. MainPageModel passes null for destruction and switches
        /// on the text it gets back.
        /// </summary>
        Task<string> DisplayActionSheetAsync(string title, string cancel, string destruction, params string[] buttons);
        Task<string> DisplayActionSheetAsync(string title, string cancel, string destruction, FlowDirection flowDirection, params string[] buttons);
        Task ShowAsync(string title, string message, string cancel);
        Task<bool> ShowConfirmationAsync(string title, string message, string accept, string cancel);
    }
}
