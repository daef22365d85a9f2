using MimeTor.PageModels;
using MimeTor.Util;
using GALRERA.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MimeTor;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EventAnnouncement : ContentPage
{

    private IAppHandler _appHandler;
    
    public EventAnnouncement()
	{
		InitializeComponent();
		_appHandler = DependencyService.Get<IAppHandler>();
	}
 
    private void WebviewNavigating(object sender, WebNavigatingEventArgs e)
    {
        if (e.Url.StartsWith("http://") || e.Url.StartsWith("https://"))
        {
            DeviceSystem.Main.OpenBrowser(e.Url);
            e.Cancel = true;
        }
        else if (e.Url.StartsWith("thetable://"))
        {
            _appHandler.LaunchApp(e.Url);
            e.Cancel = true;
        }
        else if (e.Url.StartsWith("login::"))
        {
            ((EventAnnouncementPageModel)BindingContext).LoginAccount(this);
            // The cast above requires BindingContext to be an EventAnnouncementPageModel, or it
            // throws InvalidCastException.
            e.Cancel = true;
        }
    }
}
