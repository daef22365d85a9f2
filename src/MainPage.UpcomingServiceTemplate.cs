/*
 * Builds in code the card shown for each upcoming service. The card is a rounded Frame with no
 * shadow, whose colors come from dynamic resources, and it holds a two-column Grid with an icon on
 * the left and a stack of bound labels on the right. Every binding path is relative to the card's
 * binding context, so the card shows whatever item it is given. Tapping the card runs the
 * OpenServiceCommand found on UpcomingServicesList's binding context, with the item as parameter.
 */
using Xamarin.Forms;

namespace MimeTor
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Each call creates a fresh set of controls and bindings, so no two cards share a view.
        /// </summary>
        private Frame LoadUpcomingServiceTemplate()
        {
            var frame = new Frame
            {
                Margin = new Thickness(10, 8, 10, 0),
                HasShadow = false,
                CornerRadius = 10f,
                Padding = new Thickness(12, 18, 14, 18)
            };
            // Dynamic resources are looked up by key and follow later changes to the resource
            // dictionary, so the card recolors when those entries are replaced.
            frame.SetDynamicResource(Frame.BorderColorProperty, "ServicesBorderColor");
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ServicesBackgroundColor");
            frame.SetBinding(BindableObject.BindingContextProperty, ".");

            var tap = new TapGestureRecognizer();
            // The command lives on the list's binding context, not on the item, so this binding
            // uses UpcomingServicesList as its source and a path through BindingContext. The
            // parameter binding below has no source, so it resolves to the tapped item.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenServiceCommand", source: UpcomingServicesList));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            frame.GestureRecognizers.Add(tap);

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grid.RowDefinitions.Add(new RowDefinition());
            // Column 0 is fixed at 100 units for the icon, and column 1 takes all the remaining
            // width for the details.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var icon = new Image
            {
                Margin = new Thickness(7, 0, 7, 0),
                Opacity = 0.7
            };
            icon.SetBinding(Image.SourceProperty, "ServiceTypeIconUpcoming");
            // The icon and the details both sit in row 0, the grid's only row.
            Grid.SetColumn(icon, 0);
            Grid.SetRow(icon, 0);
            grid.Children.Add(icon);

            var details = new StackLayout
            {
                Padding = new Thickness(14, 0, 14, 0),
                Spacing = 1
            };
            Grid.SetColumn(details, 1);
            Grid.SetRow(details, 0);

            var dateLabel = new Label
            {
                FontSize = 20,
                FontFamily = "Ubuntu-Medium"
            };
            dateLabel.SetBinding(Label.TextProperty, "DisplayDate");
            dateLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryDarkBlue");
            details.Children.Add(dateLabel);

            var timeAndLocationLabel = new Label
            {
                FontSize = 19,
                FontFamily = "Ubuntu-Regular"
            };
            timeAndLocationLabel.SetBinding(Label.TextProperty, "DisplayTimeAndLocation");
            timeAndLocationLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryDarkBlue");
            details.Children.Add(timeAndLocationLabel);

            // The 20-unit top margin separates this label and the ones after it from the date and
            // time lines above.
            var tapeDateLabel = new Label
            {
                Margin = new Thickness(0, 20, 0, 0),
                FontFamily = "Ubuntu-Medium"
            };
            tapeDateLabel.SetBinding(Label.TextProperty, "TapeDate");
            tapeDateLabel.SetDynamicResource(Label.TextColorProperty, "ServicesTapeDateColor");
            details.Children.Add(tapeDateLabel);

            var titleLabel = new Label
            {
                FontFamily = "Ubuntu-Bold",
                FontSize = 25
            };
            titleLabel.SetBinding(Label.TextProperty, "DisplayTitle");
            titleLabel.SetDynamicResource(Label.TextColorProperty, "ServicesTapeTitleColor");
            details.Children.Add(titleLabel);

            var lengthLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = 22,
                FontFamily = "Ubuntu-Regular"
            };
            lengthLabel.SetBinding(Label.TextProperty, "DisplaySermonLength");
            lengthLabel.SetDynamicResource(Label.TextColorProperty, "ServicesTapeLengthColor");
            details.Children.Add(lengthLabel);

            var vacancyLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                FontSize = 19,
                FontFamily = "Ubuntu-Regular"
            };
            vacancyLabel.SetBinding(Label.TextProperty, "PrayerServiceVacancyStatusText");
            vacancyLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryAccentColor");
            details.Children.Add(vacancyLabel);

            // The details stack goes in after its labels are filled, and the grid becomes the
            // frame's only content.
            grid.Children.Add(details);
            frame.Content = grid;
            return frame;
        }
    }
}
