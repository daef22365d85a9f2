/*
 * Thin async wrappers over the current MainPage's alert and action-sheet dialogs, so page models
 * can show dialogs without holding a page. Each one awaits the dialog and passes its result
 * straight back.
 */
using Xamarin.Forms;
using System.Threading.Tasks;

namespace MimeTor.Services
{
    public class MessageService : IMessageService
    {
        /// <summary>
        /// The result is the text of the button the user chose.
        /// </summary>
        public async Task<string> DisplayActionSheetAsync(string title, string cancel, string destruction, params string[] buttons)
        {
            return await Application.Current.MainPage.DisplayActionSheet(title, cancel, destruction, buttons);
        }

        public async Task<string> DisplayActionSheetAsync(string title, string cancel, string destruction, FlowDirection flowDirection, params string[] buttons)
        {
            return await Application.Current.MainPage.DisplayActionSheet(title, cancel, destruction, flowDirection, buttons);
        }

        public async Task ShowAsync(string title, string message, string cancel)
        {
            await Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

        public async Task<bool> ShowConfirmationAsync(string title, string message, string accept, string cancel)
        {
            // Returns true when the accept button is pressed and false when the cancel button is
            // pressed.
            return await Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
        }
    }
}
