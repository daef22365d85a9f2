using Xamarin.Forms;

namespace MimeTor
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Loads the card of each upcoming service; parentValues holds the template and its
        /// enclosing views, root the page that builds the card.
        /// </summary>
        private sealed class UpcomingServicesTemplate
        {
            public object[] parentValues;
            public MainPage root;

            public object LoadDataTemplate()
            {
                return root.LoadUpcomingServiceTemplate();
            }
        }

        /// <summary>
        /// Loads the card of each previous service from CreateServiceItemTemplate.
        /// </summary>
        private sealed class ServicesTemplate
        {
            public object[] parentValues;
            public MainPage root;

            public object LoadDataTemplate()
            {
                return root.CreateServiceItemTemplate().CreateContent();
            }
        }
    }
}
