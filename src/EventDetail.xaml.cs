/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time and loaded in its
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MimeTor.Models;
using MimeTor.Services;
using MimeTor.ViewModels;
using MimeTor.Util;

namespace MimeTor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventDetail : ContentPage
    {
        public EventDetail()
        {
            // Creates the XAML-defined elements; named elements are unusable before this call.
            InitializeComponent();
        }
    }
}
