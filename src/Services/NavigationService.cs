/*
 * Moves between pages by creating the page for a page model type, placing it in the app's main
 * page, and then initialising its page model with the navigation data. Initialisation runs only
 * after the page has been shown or pushed. Both back operations pop the stack of a NavigationPage
 * main page.
 */
using MimeTor.PageModels.Base;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace MimeTor.Services
{
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// With setRoot, a tabbed page replaces MainPage directly, and any other page starts a new
        /// NavigationPage that discards the old stack. Without setRoot, a page is pushed when
        /// MainPage is already a NavigationPage, and otherwise it is wrapped in a new one.
        /// </summary>
        public async Task NavigateToAsync<TPageModel>(object navigationData = null, bool setRoot = false)
            where TPageModel : PageModelBase
        {
            var page = PageModelLocator.CreatePageFor(typeof(TPageModel));


            // The root page is a Naviagtion Page
            if (setRoot == true)
            {
                // page is a tabbed page
                if (page is TabbedPage)
                    Application.Current.MainPage = page;
                else
                    Application.Current.MainPage = new NavigationPage(page);
            }
            else
            {
                // page is a tabbed page
                if (page is TabbedPage)
                    Application.Current.MainPage = page;
                // Navigation Page - so push
                else if (Application.Current.MainPage is NavigationPage)
                    await (Application.Current.MainPage as NavigationPage).PushAsync(page);
                // else wrap it
                else
                    Application.Current.MainPage = new NavigationPage(page);
            }

            // A page whose BindingContext is not a PageModelBase is shown without any
            // initialisation.
            var pageModelBase = page.BindingContext as PageModelBase;
            if (pageModelBase != null)
            {
                await pageModelBase.InitializeAsync(navigationData);
            }
        }

        public Task GoBackAsync()
        {
            // Pops only from the stack of a NavigationPage main page.
            return (Application.Current.MainPage as NavigationPage).Navigation.PopAsync();
        }

        public Task GoBackHomeAsync()
        {
            return (Application.Current.MainPage as NavigationPage).Navigation.PopToRootAsync();
        }
    }
}
