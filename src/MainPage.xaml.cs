using GALRERA.Util;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MimeTor
{
    public partial class MainPage : ContentPage
    {

        public MainPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Padding is set here so the first layout already uses the right spacing.
            AdjustForDeviceNotch();
        } // End of MainPage Constructor

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Applied again each time the page appears, in case the padding was changed while the
            // page was hidden.
            AdjustForDeviceNotch();

        } // End of OnAppearing
        private void AdjustForDeviceNotch()
        {
            // Top and bottom padding on iOS depend on the notch: 45 at the top and 35 at the
            // bottom with a notch, and 25 and 0 without one.
            if ( Device.RuntimePlatform == "iOS" ) // Adjust iPhone Spacing
            {
                this.HeaderGrid.Padding = new Thickness (0, DeviceSystem.Main.HasNotch() ? 45 : 25, 0, 0);
                this.Footer.Padding = new Thickness(10, 0, 10, DeviceSystem.Main.HasNotch() ? 35 : 0);
            }
            else // Keep Current Spacing, Android is not Impacted
            {
                // On other platforms the padding is fixed, with 10 at the top and 10 on each side
                // of the footer.
                this.HeaderGrid.Padding = new Thickness (0, 10, 0, 0); 
                this.Footer.Padding = new Thickness(10, 0, 10, 0);
            } // End ELSE Adjust iPhone Spacing

        } // End of AdjustForDeviceNotch
    } // End of MainPage Class
}
