/*
 * Declares a Label subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace MimeTor.UI
{
    public class HtmlLabel : Label
    {
    }
}
