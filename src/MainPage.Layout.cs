/*
 * Builds the main page's view tree in code: a header, a clock bar, a pull-to-refresh scrolling
 * body and a footer, stacked top to bottom. InitializeComponent assembles the tree and calls the
 * static helpers for repeated pieces, such as platform icons, countdown dividers and intervals,
 * and footer links. Text, commands and lists bind by property name to the page's binding context,
 * and colours come from dynamic resources, so both can change after the tree is built.
 */
using MimeTor.Services;
using MimeTor.ViewModels;
using Xamarin.Forms;
namespace MimeTor
{
    public partial class MainPage : ContentPage
    {
        private Grid HeaderGrid;
        private StackLayout UpcomingServicesList;
        private StackLayout ServicesList;
        private StackLayout Footer;

        /// <summary>
        /// Children are appended top to bottom, so the order of the Add calls sets the on-screen
        /// order. The three header columns have no width set, so they share the row equally. The
        /// search icon and the View All button both bind to OpenSearchCommand.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");

            var pageLayout = new StackLayout { Spacing = 0 };

            // Header with search, logo and profile
            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            headerLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "NavigationBarBackgroundColor");

            HeaderGrid = new Grid();
            HeaderGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });
            HeaderGrid.ColumnDefinitions.Add(new ColumnDefinition());
            HeaderGrid.ColumnDefinitions.Add(new ColumnDefinition());
            HeaderGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var searchButton = new ImageButton
            {
                Source = PlatformImage("IconSearch.png", "ic_search"),
                Padding = new Thickness(20),
                WidthRequest = 60,
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent
            };
            searchButton.SetBinding(ImageButton.CommandProperty, "OpenSearchCommand");
            Grid.SetColumn(searchButton, 0);
            HeaderGrid.Children.Add(searchButton);

            var logoImage = new Image
            {
                Source = PlatformImage("logo.png", "ic_logo"),
                Margin = new Thickness(15, 5, 15, 10),
                WidthRequest = 1000,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(logoImage, 1);
            HeaderGrid.Children.Add(logoImage);

            var profileButton = new ImageButton
            {
                Source = PlatformImage("IconUserWhite.png", "ic_user"),
                Padding = new Thickness(20),
                WidthRequest = 60,
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent
            };
            profileButton.SetBinding(ImageButton.CommandProperty, "OpenProfileCommand");
            Grid.SetColumn(profileButton, 2);
            HeaderGrid.Children.Add(profileButton);

            headerLayout.Children.Add(HeaderGrid);
            pageLayout.Children.Add(headerLayout);

            // Local time bar
            var clockGrid = new Grid();
            clockGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "NavigationBarBackgroundColor");
            clockGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(27) });
            clockGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var clockLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0, 3, 0, 0),
                Spacing = 3
            };

            var clockCaption = new Label
            {
                Text = "JEFFERSONVILLE TIME: ",
                FontSize = 12,
                FontFamily = "Ubuntu-Medium",
                CharacterSpacing = 3
            };
            clockCaption.SetDynamicResource(Label.TextColorProperty, "JeffersonvilleTimeClockColor");
            clockLayout.Children.Add(clockCaption);

            var clockValue = new Label
            {
                FontSize = 12,
                FontFamily = "Ubuntu-Medium",
                CharacterSpacing = 3
            };
            clockValue.SetBinding(Label.TextProperty, "JeffersonvilleTimeClock");
            clockValue.SetDynamicResource(Label.TextColorProperty, "JeffersonvilleTimeClockColor");
            clockLayout.Children.Add(clockValue);

            clockGrid.Children.Add(clockLayout);
            pageLayout.Children.Add(clockGrid);

            // Scrollable content
            var refreshView = new RefreshView();
            refreshView.SetBinding(RefreshView.CommandProperty, "RefreshCommand");
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");

            var scrollView = new ScrollView();

            var contentLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, 20)
            };

            var bannerLayout = new StackLayout();
            bannerLayout.Children.Add(new Image { Source = ImageSource.FromFile("banner.png") });
            contentLayout.Children.Add(bannerLayout);

            // Countdown to the next service
            var countdownLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(22, 15, 14, 15)
            };
            countdownLayout.SetBinding(VisualElement.IsVisibleProperty, "IsCountdownVisible");

            var countdownTitleLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Padding = new Thickness(0, 3, 0, 0)
            };

            var countdownToLabel = new Label
            {
                Text = "Countdown to",
                FontSize = 16,
                FontFamily = "OpenSans-Bold"
            };
            countdownToLabel.SetDynamicResource(Label.TextColorProperty, "TimerTextColor");
            countdownTitleLayout.Children.Add(countdownToLabel);

            var nextServiceLabel = new Label
            {
                Text = "Next Service",
                FontSize = 18,
                FontFamily = "OpenSans-Bold"
            };
            nextServiceLabel.SetDynamicResource(Label.TextColorProperty, "TimerTextColor");
            countdownTitleLayout.Children.Add(nextServiceLabel);

            countdownLayout.Children.Add(countdownTitleLayout);
            countdownLayout.Children.Add(CreateTimerDivider());
            countdownLayout.Children.Add(CreateTimerInterval("TimerLargeInterval", "TimerLargeIntervalDescription"));
            countdownLayout.Children.Add(CreateTimerDivider());
            countdownLayout.Children.Add(CreateTimerInterval("TimerMediumInterval", "TimerMediumIntervalDescription"));
            countdownLayout.Children.Add(CreateTimerDivider());
            countdownLayout.Children.Add(CreateTimerInterval("TimerSmallInterval", "TimerSmallIntervalDescription"));
            contentLayout.Children.Add(countdownLayout);

            // Upcoming services
            UpcomingServicesList = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 15),
                Spacing = 0
            };
            UpcomingServicesList.SetBinding(BindableLayout.ItemsSourceProperty, "UpcomingServices");
            BindableLayout.SetItemTemplate(UpcomingServicesList, new DataTemplate(LoadUpcomingServiceTemplate));
            contentLayout.Children.Add(UpcomingServicesList);

            // Previous services
            var previousServicesLabel = new Label
            {
                Text = "Previous Services",
                Margin = new Thickness(15, 20, 0, 0),
                FontSize = 20,
                FontFamily = "Ubuntu-Light"
            };
            previousServicesLabel.SetDynamicResource(Label.TextColorProperty, "ServicesListHeader");
            contentLayout.Children.Add(previousServicesLabel);

            ServicesList = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 10),
                Spacing = 0
            };
            ServicesList.SetBinding(BindableLayout.ItemsSourceProperty, "Services");
            BindableLayout.SetItemTemplate(ServicesList, CreateServiceItemTemplate());
            contentLayout.Children.Add(ServicesList);

            var viewAllButton = new Button
            {
                Text = "View All Services",
                FontSize = 22,
                Padding = new Thickness(0, 20, 0, 20),
                BackgroundColor = Color.Transparent
            };
            viewAllButton.SetDynamicResource(Button.TextColorProperty, "PrimaryDarkBlue");
            viewAllButton.SetBinding(Button.CommandProperty, "OpenSearchCommand");
            contentLayout.Children.Add(viewAllButton);

            scrollView.Content = contentLayout;
            refreshView.Content = scrollView;
            pageLayout.Children.Add(refreshView);

            // Footer with notifications and contact links
            Footer = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(10, 5, 10, 20)
            };
            Footer.SetDynamicResource(VisualElement.BackgroundColorProperty, "NavigationBarBackgroundColor");

            Footer.Children.Add(CreateFooterLink(new Thickness(0, 10, 0, 0), "IconBellSolidWhite.png", "ic_bell_solid_white", 35, "notifications", "OpenNotificationsCommand"));
            Footer.Children.Add(CreateFooterLink(new Thickness(15, 10, 0, 0), "IconEnvelope.png", "ic_envelope", 38, "contact us", "OpenContactOptionsCommand"));
            pageLayout.Children.Add(Footer);

            Content = pageLayout;
        }

        /// <summary>
        /// Returns the iOS file name or the Android resource name depending on the runtime
        /// platform; on any other platform it returns null, so the image gets no source.
        /// </summary>
        private static ImageSource PlatformImage(string iosFile, string androidFile)
        {
            if (Device.RuntimePlatform == Device.iOS)
                return ImageSource.FromFile(iosFile);
            if (Device.RuntimePlatform == Device.Android)
                return ImageSource.FromFile(androidFile);
            return null;
        }

        /// <summary>
        /// Makes a new label on each call, because a view can have only one parent and the
        /// countdown row needs three dividers.
        /// </summary>
        private static Label CreateTimerDivider()
        {
            var divider = new Label
            {
                Text = "|",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 27
            };
            divider.SetDynamicResource(Label.TextColorProperty, "TimerDividerColor");
            return divider;
        }

        /// <summary>
        /// The two binding paths let one helper build the large, medium and small countdown parts,
        /// for example TimerLargeInterval above TimerLargeIntervalDescription.
        /// </summary>
        private static StackLayout CreateTimerInterval(string valuePath, string descriptionPath)
        {
            var intervalLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            var valueLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 26,
                FontFamily = "OpenSans-Bold"
            };
            valueLabel.SetBinding(Label.TextProperty, valuePath);
            valueLabel.SetDynamicResource(Label.TextColorProperty, "TimerTextColor");
            intervalLayout.Children.Add(valueLabel);

            var descriptionLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 14,
                FontFamily = "OpenSans-Bold"
            };
            descriptionLabel.SetBinding(Label.TextProperty, descriptionPath);
            descriptionLabel.SetDynamicResource(Label.TextColorProperty, "TimerSecondaryTextColor");
            intervalLayout.Children.Add(descriptionLabel);

            return intervalLayout;
        }

        private static StackLayout CreateFooterLink(Thickness padding, string iosIcon, string androidIcon, double iconWidth, string text, string commandPath)
        {
            var linkLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = padding
            };
            // The tap is attached to the whole row, so touching either the icon or the label runs
            // the bound command.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            linkLayout.GestureRecognizers.Add(tapGesture);

            var linkGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(15, 0, 0, 0)
            };

            var icon = new Image
            {
                Source = PlatformImage(iosIcon, androidIcon),
                WidthRequest = iconWidth,
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Center,
                Opacity = 0.15
            };
            // The grid has no row or column definitions, so the icon and label share its single
            // cell and the label is drawn over the faint 0.15-opacity icon.
            linkGrid.Children.Add(icon);

            var linkLabel = new Label
            {
                Text = text,
                FontSize = 16,
                Padding = new Thickness(0, 14, 0, 14),
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "Ubuntu-Medium",
                BackgroundColor = Color.Transparent
            };
            linkLabel.SetDynamicResource(Label.TextColorProperty, "MainPageFooterText");
            linkGrid.Children.Add(linkLabel);

            linkLayout.Children.Add(linkGrid);
            return linkLayout;
        }
    }
}
