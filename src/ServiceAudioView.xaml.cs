/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MimeTor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceAudioView : ContentPage
    {
        public ServiceAudioView()
        {
            // Builds the XAML-declared controls.
            InitializeComponent();
        }
    }
}
