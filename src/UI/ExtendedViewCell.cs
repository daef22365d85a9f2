/*
 * Adds a bindable SelectedBackgroundColor to ViewCell, defaulting to Color.Default, so XAML can
 * set or bind it.
 */
using Xamarin.Forms;

namespace MimeTor.UI
{
    public class ExtendedViewCell : ViewCell
    {
        /// <summary>
        /// Registered under the name "SelectedBackgroundColor"; the property below reads and writes
        /// through it.
        /// </summary>
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create("SelectedBackgroundColor", typeof(Color), typeof(ExtendedViewCell), Xamarin.Forms.Color.Default);

        public Xamarin.Forms.Color SelectedBackgroundColor
        {
            get { return (Xamarin.Forms.Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }
    }
}
