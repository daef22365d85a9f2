/*
 * Code-behind for a Xamarin.Forms page whose content is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MimeTor {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Profile : ContentPage {
        public Profile() {
            // Builds the XAML-declared controls; they don't exist before this call.
            InitializeComponent();
        }
    }
}
