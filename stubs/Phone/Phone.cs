// Stand-in of the phone for Xamarin.Forms: it starts the platform, shows the pages as a phone
// does (the main page and each pushed page appear and are platform-enabled, so alerts and action
// sheets reach the screen), prints the screen as text and takes a person's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MimeTor.Phone
{
    public sealed class Phone
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(700);
        static readonly TimeSpan Limit = TimeSpan.FromSeconds(20);

        readonly MainThread mainThread = new MainThread();
        readonly List<object> dialogs = new List<object>();
        Application app;
        Page visible;

        /// <summary>
        /// Starts the platform: what a platform project's Forms.Init does.
        /// </summary>
        public Phone()
        {
            Device.PlatformServices = new PlatformServices(mainThread);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            mainThread.Invoke(() =>
            {
                MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, alert) => Show(alert, alert.Result.Task));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet", (page, sheet) => Show(sheet, sheet.Result.Task));
            });
        }

        public Application App => app;

        /// <summary>
        /// Creates the app on the main thread, starts it and gives the screen once it has settled.
        /// </summary>
        public string Launch(Func<Application> createApp)
        {
            mainThread.Invoke(() =>
            {
                dialogs.Clear();
                visible = null;
                app = createApp();
                app.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                        Watch(app.MainPage);
                };
                Watch(app.MainPage);
                app.SendStart();
            });
            return Settled();
        }

        /// <summary>
        /// Runs one command (see the README) and gives the screen once the app has settled.
        /// </summary>
        public string Do(string command)
        {
            var verb = command.Split(' ')[0];
            var argument = command.Length > verb.Length ? command.Substring(verb.Length + 1) : "";
            string said = null;
            if (verb == "wait")
                mainThread.Wait(TimeSpan.FromSeconds(double.Parse(argument, CultureInfo.InvariantCulture)));
            else
                said = mainThread.Invoke(() => Run(verb, argument));
            var screen = Settled();
            return said == null ? screen : said + Environment.NewLine + screen;
        }

        /// <summary>
        /// The current page: its class, one line per visible element that shows text, then any
        /// open alert or action sheet.
        /// </summary>
        public string Screen() => mainThread.Invoke(() =>
        {
            var text = new StringBuilder();
            text.AppendLine("== " + (visible?.GetType().Name ?? "(no page)"));
            foreach (var item in Items(visible))
                text.AppendLine(item.Text);
            if (dialogs.Count > 0)
                text.AppendLine(Describe(dialogs[0]));
            return text.ToString();
        });

        /// <summary>
        /// Waits until the screen shows the text, for a step that takes longer than the app's
        /// quiet moments (a sign-in, the first import), and gives the screen.
        /// </summary>
        public string WaitFor(string text)
        {
            var screen = Screen();
            for (var waited = TimeSpan.Zero; !screen.Contains(text) && waited < Limit; waited += Quiet)
            {
                mainThread.Wait(Quiet);
                screen = Screen();
            }
            return screen;
        }

        string Settled()
        {
            mainThread.Settle(Quiet, Limit);
            return Screen();
        }

        string Run(string verb, string argument)
        {
            switch (verb)
            {
                case "tap":
                    return Tap(argument);
                case "type":
                    var searchBar = Views(visible).OfType<SearchBar>().FirstOrDefault();
                    if (searchBar == null)
                        return "no search bar";
                    searchBar.Text = argument;
                    searchBar.OnSearchButtonPressed();
                    return null;
                case "go":
                    var webView = Views(visible).OfType<WebView>().FirstOrDefault();
                    if (webView == null)
                        return "no web view";
                    Navigate(webView, argument);
                    return null;
                case "pull":
                    var refreshView = Views(visible).OfType<RefreshView>().FirstOrDefault();
                    if (refreshView == null)
                        return "nothing to refresh";
                    refreshView.IsRefreshing = true;
                    return null;
                case "answer":
                    return Answer(argument);
                case "back":
                    app.MainPage?.SendBackButtonPressed();
                    return null;
                case "quit":
                    app.SendSleep();
                    return null;
                default:
                    return "unknown command: " + verb;
            }
        }

        void Watch(Page page)
        {
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            if (page is NavigationPage navigation)
            {
                navigation.Pushed += (sender, e) => mainThread.Post(ShowVisiblePage);
                navigation.Popped += (sender, e) => mainThread.Post(ShowVisiblePage);
                navigation.PoppedToRoot += (sender, e) => mainThread.Post(ShowVisiblePage);
            }
            mainThread.Post(ShowVisiblePage);
        }

        /// <summary>
        /// The page on top disappears and the new one appears, as on a phone.
        /// </summary>
        void ShowVisiblePage()
        {
            Page page = app?.MainPage;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
                page = container.CurrentPage;
            if (page == visible)
                return;
            visible?.SendDisappearing();
            visible = page;
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            page.SendAppearing();
        }

        void Show(object dialog, Task closed)
        {
            dialogs.Add(dialog);
            closed.ContinueWith(t => mainThread.Post(() => dialogs.Remove(dialog)));
        }

        static string Describe(object dialog)
        {
            if (dialog is AlertArguments alert)
                return "alert: " + alert.Title + ": " + alert.Message + Buttons(alert.Accept, alert.Cancel);
            var sheet = (ActionSheetArguments)dialog;
            return "action sheet: " + sheet.Title + Buttons(sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).ToArray());
        }

        static string Buttons(params string[] buttons) =>
            string.Concat(buttons.Where(b => !string.IsNullOrEmpty(b)).Select(b => " [" + b + "]"));

        string Answer(string button)
        {
            if (dialogs.Count == 0)
                return "no alert is open";
            var dialog = dialogs[0];
            dialogs.RemoveAt(0);
            if (dialog is AlertArguments alert)
                alert.SetResult(button == alert.Accept);
            else
                ((ActionSheetArguments)dialog).SetResult(button);
            return null;
        }

        string Tap(string text)
        {
            var items = Items(visible).ToList();
            var item = items.FirstOrDefault(i => i.Text.Equals(text, StringComparison.OrdinalIgnoreCase))
                ?? items.FirstOrDefault(i => i.Text.Contains(text, StringComparison.OrdinalIgnoreCase));
            if (item == null)
                return "nothing shows " + text;
            if (item.Link != null)
            {
                Navigate((WebView)item.View, item.Link);
                return null;
            }
            if (!Enabled(item.View))
                return text + " is not enabled";
            switch (item.View)
            {
                case Button button:
                    button.SendClicked();
                    return null;
                case ImageButton imageButton:
                    imageButton.SendClicked();
                    return null;
            }
            var spanTap = item.Span?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (spanTap != null)
            {
                // A tap on a span passes its label as the sender, as a phone does.
                spanTap.SendTapped(item.View);
                return null;
            }
            for (Element element = item.View; element != null; element = element.Parent)
            {
                if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return null;
                }
            }
            return text + " does nothing when tapped";
        }

        static bool Enabled(Element element)
        {
            for (; element != null; element = element.Parent)
                if (element is VisualElement visual && !visual.IsEnabled)
                    return false;
            return true;
        }

        static void Navigate(WebView webView, string url)
        {
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, webView.Source, url);
            webView.SendNavigating(navigating);
            if (!navigating.Cancel && (url.StartsWith("http://") || url.StartsWith("https://")))
                webView.Source = new UrlWebViewSource { Url = url };
        }

        sealed class Item
        {
            public View View;
            public Span Span;
            public string Link;
            public string Text;
        }

        static IEnumerable<View> Views(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            if (element is View view)
                yield return view;
            if (element == null)
                yield break;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var descendant in Views(child))
                    yield return descendant;
        }

        static IEnumerable<Item> Items(Page page)
        {
            // No sound plays here: Position is the stopwatch time since play or the last seek,
            // added to the start position and capped at Duration, rather than the platform
            // player's real position.
            foreach (var view in Views(page))
            {
                switch (view)
                {
                    case Label label when label.FormattedText != null:
                        foreach (var span in label.FormattedText.Spans.Where(s => !string.IsNullOrWhiteSpace(s.Text)))
                        {
                            if (span.GestureRecognizers.Count > 0)
                                yield return new Item { View = label, Span = span, Text = "link " + span.Text.Trim() };
                        }
                        var spans = string.Concat(label.FormattedText.Spans.Select(s => s.Text));
                        if (!string.IsNullOrWhiteSpace(spans))
                            yield return new Item { View = label, Text = spans.Trim() };
                        break;
                    case Label label when !string.IsNullOrWhiteSpace(label.Text):
                        // Unlike the plugin, which streams and plays common formats such as MP3,
                        // this stub downloads the whole file before playing and accepts only a
                        // RIFF WAVE file; any other file makes WavLength throw out of Play.
                        yield return new Item { View = label, Text = label.TextType == TextType.Html ? Html.Text(label.Text) : label.Text.Trim() };
                        break;
                    case Button button when !string.IsNullOrWhiteSpace(button.Text):
                        yield return new Item { View = button, Text = button.Text.Trim() };
                        break;
                    case ImageButton imageButton:
                        yield return new Item { View = imageButton, Text = "[" + (imageButton.Source as FileImageSource)?.File + "]" };
                        break;
                    case SearchBar searchBar:
                        yield return new Item { View = searchBar, Text = "search bar: " + (string.IsNullOrEmpty(searchBar.Text) ? searchBar.Placeholder : searchBar.Text) };
                        break;
                    case WebView webView:
                        foreach (var item in WebViewItems(webView))
                            yield return item;
                        break;
                }
            }
        }

        static IEnumerable<Item> WebViewItems(WebView webView)
        {
            if (webView.Source is UrlWebViewSource url)
            {
                yield return new Item { View = webView, Text = "web page " + url.Url };
                yield break;
            }
            var html = (webView.Source as HtmlWebViewSource)?.Html;
            if (html == null)
                yield break;
            var page = Html.Read(html);
            foreach (var line in page.Lines)
                yield return new Item { View = webView, Text = line };
            foreach (var (text, href) in page.Links)
                yield return new Item { View = webView, Link = href, Text = "link " + text + " -> " + href };
        }
    }
}
