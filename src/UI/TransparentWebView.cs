/*
 * Declares a WebView subclass with no added members or behavior.
 */
using Xamarin.Forms;

namespace MimeTor.UI
{
    public class TransparentWebView : WebView
    {
    }
}
