/*
 * A Xamarin.Forms page whose code only loads its XAML layout.
 */
using Xamarin.Forms;

namespace MimeTor
{
    public partial class RegistrationReceipt : ContentPage
    {
        public RegistrationReceipt()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
