/*
 * Sends each search bar text change to the bound page model's search command, passing along the
 * new text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MimeTor.PageModels;

namespace MimeTor
{
    public partial class SearchPage : ContentPage
    {
        public SearchPage()
        {
            InitializeComponent();

            // BindingContext must already be a SearchPageModel when the text changes, or the cast
            // throws.
            SearchBar.TextChanged += (sender, e) =>
            {
                ((SearchPageModel)BindingContext).SearchBarChangedCommand.Execute(e.NewTextValue);
            };
        }
    }
}
