/*
 * Builds the per-item view for the services list: a rounded frame holding an icon column and a
 * stacked date and title. Each text, colour and icon value comes from a binding on the item, and
 * tapping the frame runs a command taken from the list's own binding context.
 */
using Xamarin.Forms;

using MimeTor.Models;
using MimeTor.Services;
using Xamarin.Forms.Xaml;

namespace MimeTor
{
    public partial class MainPage : ContentPage
    {
        private DataTemplate CreateServiceItemTemplate()
        {
            // The factory lambda runs once per realised item, so each item gets its own view tree.
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    Margin = new Thickness(10, 8, 10, 0),
                    HasShadow = false,
                    CornerRadius = 10f,
                    Padding = new Thickness(12, 12, 14, 12)
                };
                // Dynamic resources make the frame's colours follow later changes to these
                // resource keys.
                frame.SetDynamicResource(Frame.BorderColorProperty, "ServicesBorderColor");
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ServicesBackgroundColor");
                // Binding to "." makes the item itself the frame's context, and every child
                // binding below resolves against it.
                frame.SetBinding(BindableObject.BindingContextProperty, ".");

                var tap = new TapGestureRecognizer();
                // The item's context holds no command, so the binding goes through ServicesList's
                // BindingContext to find OpenServiceCommand.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.OpenServiceCommand", source: ServicesList));
                // "." passes the tapped item as the command argument.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                frame.GestureRecognizers.Add(tap);

                var grid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
                grid.RowDefinitions.Add(new RowDefinition());
                // The icon column is fixed at 50 units, and the star column gives the text the
                // remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var icon = new Image { Margin = new Thickness(7, 0, 7, 0) };
                icon.SetBinding(Image.SourceProperty, "ServiceTypeIcon");
                icon.SetBinding(VisualElement.OpacityProperty, "ServiceTypeIconOpacity");
                grid.Children.Add(icon, 0, 0);

                var textStack = new StackLayout
                {
                    Padding = new Thickness(8, 0, 14, 0),
                    Spacing = 1
                };

                var dateLabel = new Label { FontFamily = "Ubuntu-Medium" };
                dateLabel.SetBinding(Label.TextProperty, "DisplayDate");
                dateLabel.SetBinding(Label.TextColorProperty, "DisplayTextColor");
                textStack.Children.Add(dateLabel);

                var titleLabel = new Label
                {
                    FontFamily = "Ubuntu-Regular",
                    FontSize = 19
                };
                titleLabel.SetBinding(Label.TextProperty, "DisplayTitle");
                // The title uses the same DisplayTextColor binding as the date label.
                titleLabel.SetBinding(Label.TextColorProperty, "DisplayTextColor");
                textStack.Children.Add(titleLabel);

                grid.Children.Add(textStack, 1, 0);

                frame.Content = grid;
                return frame;
            });
        }
    }
}
