/*
 * Drives a search page over church services: it first shows the latest published services with
 * ServiceTypeId 0, and a submitted query is stripped of unlisted characters, sent to the provider
 * and its result count shown. Both paths keep the whole result in SearchResultsList and expose
 * only pages of 25 in SearchResults, which LoadMore extends. Clearing the bar brings the default
 * list back, and opening a service navigates to its letter page with that Service as payload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Forms;
using MimeTor.Models;
using MimeTor.PageModels.Base;
using MimeTor.Services;

namespace MimeTor.PageModels
{
    public class SearchPageModel : PageModelBase
    {
        //
        // Page Bound Properties
        //
        private String _searchText;
        public String SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value); }
        }

        private String _searchCountDisplay;
        public String SearchCountDisplay
        {
            get { return _searchCountDisplay; }
            set { SetProperty(ref _searchCountDisplay, value); }
        }

        private ObservableCollection<Service> _searchResults;
        public ObservableCollection<Service> SearchResults
        {
            get { return _searchResults; }
            set { SetProperty(ref _searchResults, value); }
        }

        private List<Service> _searchResultsList;
        /// <summary>
        /// Every fetched service, while SearchResults holds only the pages shown so far.
        /// </summary>
        public List<Service> SearchResultsList
        {
            get { return _searchResultsList; }
            set { SetProperty(ref _searchResultsList, value); }
        }

        private bool _canLoadMore;
        /// <summary>
        /// True while SearchResultsList has more items than the pages shown, e.g. 60 results with
        /// one page of 25.
        /// </summary>
        public bool CanLoadMore
        {
            get { return _canLoadMore; }
            set { SetProperty(ref _canLoadMore, value); }
        }

        //
        // Page Command Bindings
        //
        private ICommand _searchServicesCommand;
        public ICommand SearchServicesCommand
        {
            get { return _searchServicesCommand; }
            set { SetProperty(ref _searchServicesCommand, value); }
        }

        private ICommand _openServiceCommand;
        public ICommand OpenServiceCommand
        {
            get { return _openServiceCommand; }
            set { SetProperty(ref _openServiceCommand, value); }
        }

        private ICommand _searchBarChangedCommand;
        public ICommand SearchBarChangedCommand
        {
            get { return _searchBarChangedCommand; }
            set { SetProperty(ref _searchBarChangedCommand, value); }
        }

        private ICommand _loadMoreCommand;
        public ICommand LoadMoreCommand
        {
            get { return _loadMoreCommand; }
            set { SetProperty(ref _loadMoreCommand, value); }
        }

        /// <summary>
        /// Page size for all paging arithmetic: page n shows items up to n * 25.
        /// </summary>
        int itemsPerPage = 25;

        /// <summary>
        /// One-based; reset to 1 by every search and advanced by LoadMore.
        /// </summary>
        private int currentPage = 1;

        /// <summary>
        /// Services
        /// </summary>
        private readonly INavigationService _navigationService;
        private readonly IChurchServiceProvider _churchServiceProvider;

        //
        // Constructor
        //
        public SearchPageModel(INavigationService navigationService, IChurchServiceProvider churchServiceProvider)
        {
            // Services
            this._navigationService = navigationService;
            this._churchServiceProvider = churchServiceProvider;

            SearchServicesCommand = new Command(SearchServices);
            OpenServiceCommand = new Command(OpenService);
            SearchBarChangedCommand = new Command(SearchBarChanged);
            LoadMoreCommand = new Command(LoadMore);
        }

        public override Task InitializeAsync(object navigationData = null)
        {
            // This catch only sees exceptions thrown before LoadPreviousServices first awaits,
            // since an async void method returns to its caller there; later failures go to its own
            // catch.
            try
            {
                LoadPreviousServices();
            }
            catch (Exception e)
            {
                App.Log.Error(e, "");
            }
            return base.InitializeAsync(navigationData);
        }

        public async void LoadPreviousServices()
        {
            try
            {
                // Up to 999 published services whose ServiceTypeId is 0.
                var list = await _churchServiceProvider.GetLatestPublishedServices(999, s => s.ServiceTypeId == 0, false);
                // Once the bar holds text again, a late default list does not replace its results.
                if (!string.IsNullOrEmpty(SearchText))
                    return;
                SearchResultsList = new List<Service>(list);

                SearchResults = new ObservableCollection<Service>(SearchResultsList.Take(currentPage * itemsPerPage));
                CanLoadMore = (currentPage * itemsPerPage) < SearchResultsList.Count;
            }
            catch (Exception e)
            {
                App.Log.Error(e, "Loading the services failed");
            }
        }

        private void SearchBarChanged(object sender)
        {
            // Only clearing the bar acts here: an empty or null query re-runs the search with "",
            // which reloads the default list; typed text waits for SearchServicesCommand.
            var query = sender as string;
            if (string.IsNullOrEmpty(query))
                SearchServices("");
        }

        private async void SearchServices(object sender)
        {
            // SearchText holds the filtered query, e.g. "grace<>" becomes "grace";
            // LoadPreviousServices checks this value.
            SearchText = filterSearchQuery(sender as string);
            // Paging, results and count are reset before the await, so the old results are gone
            // while the new search runs.
            currentPage = 1;
            SearchResults = null;
            SearchCountDisplay = "";
            CanLoadMore = false;
            try
            {
                // A query made only of removed characters, such as "$$$", filters to empty and
                // falls back to the default list.
                if (SearchText.Length > 0)
                {
                    SearchResultsList = await _churchServiceProvider.SearchServices(SearchText);
                    var total = SearchResultsList.Count;
                    // 1 gives "1 result", 3 gives "3 results".
                    var plural = total == 1 ? "" : "s";
                    if (total == 0)
                    {
                        SearchCountDisplay = "no results";
                    }
                    else
                    {
                        // Interim text while the first page is built, replaced below once
                        // SearchResults is set; a total of zero keeps "no results".
                        SearchCountDisplay = String.Format("loading {0} result{1}...", total, plural);
                    }
                    SearchResults = new ObservableCollection<Service>(SearchResultsList.Take(itemsPerPage).ToList());
                    CanLoadMore = (currentPage * itemsPerPage) < SearchResultsList.Count;
                    if (total > 0)
                    {
                        SearchCountDisplay = String.Format("{0} result{1}", total, plural);
                    }
                }
                else
                {
                    LoadPreviousServices();
                }
            }
            catch (Exception e)
            {
                App.Log.Error(e, "Data: " + SearchText);
            }
        }

        private void LoadMore(object sender)
        {
            CanLoadMore = false;
            currentPage++;

            // Appends only the new page: with 60 results, page 2 adds items 26 to 50 and page 3
            // adds 51 to 60, after which CanLoadMore is false because 75 is not below 60.
            foreach (var svc in SearchResultsList.Take(currentPage * itemsPerPage).Skip((currentPage - 1) * itemsPerPage))
            {
                SearchResults.Add(svc);
            }
            CanLoadMore = (currentPage * itemsPerPage) < SearchResultsList.Count;
        }

        private async void OpenService(Object sender)
        {
            // ServiceLetterPageModel.InitializeAsync reads this payload as a Service.
            await _navigationService.NavigateToAsync<ServiceLetterPageModel>(sender as Service);
        }

        public string filterSearchQuery(string query)
        {
            // Fragments of one character class: ASCII letters and digits, space, common
            // punctuation, both apostrophe styles, a double quote, an em dash, parentheses, # and
            // /; the hyphen is escaped so it is a literal, not a range.
            var regstr = new[] { @"a-zA-Z", @"0-9", @" ", @",", @".", @":", @";", @"?", @"!", @"&", @"’", @"'", @"""", @"\-", @"—", @"()", @"#", @"/" };
            // The negated class matches each character outside that list, so Replace deletes it;
            // accented letters go too, e.g. "café <b>" becomes "caf b".
            var clean = @"[^" + string.Join("", regstr) + @"]";
            return System.Text.RegularExpressions.Regex.Replace(query, clean, string.Empty);
        }
    }
}
