/*
 * Keeps a local database of church services in step with a manifest from blob storage and answers
 * the app's queries from that database. The constructor starts one shared connection task, and
 * every public data method awaits it before touching the database handle.
 * GetLatestServicesFromWebAsync compares each manifest posting's file hash with the stored
 * posting. It downloads new or changed services, rewrites their audio rows, and deletes postings,
 * services and audio that the manifest no longer lists. The query methods load services, sort them
 * newest first and filter by publish flag, type or text, and search results get mark tags styled
 * with theme colours.
 */
using MimeTor.Api;
using MimeTor.Data;
using MimeTor.Models;
using MimeTor.Themes;
using MimeTor.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MimeTor.Services
{
    public class ChurchServiceProvider : IChurchServiceProvider
    {
        private IBlobService _blobService;
        private IDatabaseService _databaseService;
        /// <summary>
        /// Null until the connection task completes, then holds the handle that every query goes
        /// through.
        /// </summary>
        private BtContentDatabase _db;
        // Every method awaits the connection first, so none runs before _db is set.
        private Task _dbConnection;

        public ChurchServiceProvider(IBlobService blobService, IDatabaseService databaseService)
        {
            _blobService = blobService;
            _databaseService = databaseService;

            // A constructor cannot await, so the task is stored and each method awaits it instead.
            _dbConnection = InitDbConnection();
        }

        private async Task InitDbConnection()
        {
            _db = await _databaseService.GetInstance();
        }

        /// <summary>
        /// Loads every service and sorts in memory. A recordCount larger than the table returns all
        /// rows, and zero or a negative count returns an empty collection.
        /// </summary>
        public async Task<ObservableCollection<Service>> GetLatestServicesAsync(int recordCount)
        {
            await _dbConnection;
            var services = await _db.GetItemsAsync<Service>();

            return new ObservableCollection<Service>(services.OrderByDescending(s => s.ServiceDate).Take(recordCount));
        }

        public async Task GetLatestServicesFromWebAsync()
        {
            await _dbConnection;
            var manifest = await _blobService.GetBlobData<ContentManifest>(ApiConstants.BlobStorageUrl, ApiConstants.BlobManifestUrlAll, ApiConstants.BlobStorageSas);

            // A manifest without postings leaves the database untouched, including the removal
            // pass after the loop.
            if (manifest.Postings != null)
            {
                // oldPostings starts as every stored posting. Each posting the manifest still
                // lists is taken out of it, so whatever remains after the loop gets deleted.
                var oldPostings = await _db.GetItemsAsync<PostingItem>();

                // Loop through the Posting objects
                foreach (var pItem in manifest.Postings)
                {
                    // Is there an existing posting that is the same?
                    var currentPItem = await _db.GetItemAsync<PostingItem>(x => x.ServiceId == pItem.ServiceId);
                    // Same ServiceId and same hash means the stored service is current, so it is
                    // kept and nothing is downloaded.
                    if (currentPItem != null && pItem.FileHash == currentPItem.FileHash)
                    {
                        var removeItem = oldPostings.FirstOrDefault(x => x.ServiceId == pItem.ServiceId);
                        oldPostings.Remove(removeItem);
                        continue;
                    }
                    else if(currentPItem != null && pItem.FileHash != currentPItem.FileHash) // it has already exist but is bit different
                    {
                        // A changed hash also keeps the posting off the delete list; the download
                        // below replaces its data.
                        var fromDb = oldPostings.FirstOrDefault(x => x.ServiceId == pItem.ServiceId);
                        oldPostings.Remove(fromDb);
                    }

                    try
                    {
                        // Download and save the Service data
                        var s = await ApiUtil.GetBlobFile<Service>(manifest.BaseUrl.Replace("{SERVICEID}", pItem.ServiceId.ToString()).Replace("{SAS}",""), ApiConstants.BlobStorageSas);
                        // HtmlFreeLetter is the letter with tags removed and entities decoded, the
                        // text SearchServices matches against; for example '<p>A &amp; B</p>'
                        // becomes 'A &amp; B' and then 'A & B'.
                        if (!String.IsNullOrEmpty(s.Letter))
                        {
                            s.HtmlFreeLetter = Regex.Replace(s.Letter, "<.*?>", String.Empty);
                            s.HtmlFreeLetter = WebUtility.HtmlDecode(s.HtmlFreeLetter);
                        }

                        // Inserts when no row has this ServiceId yet, otherwise updates the
                        // existing row.
                        if (await _db.GetItemAsync<Service>(x => x.ServiceId == s.ServiceId) == null)
                        {
                            await _db.SaveItemAsync(s, x => x.ServiceId == s.ServiceId);
                        }
                        else
                        {
                            await _db.UpdateItemAsync(s);
                        }

                        // Explicitly re-write childs of the Service objects
                        var existingAudios = await _db.GetItemsAsync<TabernacleAudio>(x => x.ServiceId == s.ServiceId);
                        // Each downloaded audio file is saved and struck from the stored audio
                        // list for this service. Rows left in that list no longer belong to the
                        // service and are deleted below.
                        if (s.AudioFiles != null)
                        {
                            foreach (var t in s.AudioFiles)
                            {
                                await _db.SaveItemAsync<TabernacleAudio>(t, x => x.TabernacleAudioId == t.TabernacleAudioId);
                                existingAudios.RemoveAll(a => a.TabernacleAudioId == t.TabernacleAudioId);
                            }
                        }
                        foreach (var t in existingAudios)
                        {
                            await _db.DeleteItemAsync<TabernacleAudio>(s => s.TabernacleAudioId == t.TabernacleAudioId);
                        }

                    }
                    catch (Exception ex)
                    {
                        // The posting keeps its old hash, or none, so the next refresh tries again.
                        App.Log.Error(ex, "Downloading service {0} failed", pItem.ServiceId);
                        continue;
                    }

                    // Saving the posting last means its stored hash only ever marks a service
                    // whose data and audio are fully written. New postings are inserted and known
                    // ones updated.
                    if (currentPItem == null)
                        await _db.SaveItemAsync<PostingItem>(pItem, x => x.ServiceId == pItem.ServiceId);
                    else
                        await _db.UpdateItemAsync(pItem);
                }
                // Postings the manifest dropped are removed along with their service and every
                // audio row for that service.
                foreach (var pItemOld in oldPostings)
                {
                    await _db.DeleteItemAsync<PostingItem>(x => x.ServiceId == pItemOld.ServiceId);
                    await _db.DeleteItemAsync<Service>(s => s.ServiceId == pItemOld.ServiceId);
                    await _db.DeleteItemAsync<TabernacleAudio>(s => s.ServiceId == pItemOld.ServiceId);
                }
            }
        }


        /// <summary>
        /// Returns all services, published or not, with the newest ServiceDate first.
        /// </summary>
        public async Task<ObservableCollection<Service>> GetServicesAsync()
        {
            await _dbConnection;
            var services = await _db.GetItemsAsync<Service>();

            return new ObservableCollection<Service>(services.OrderByDescending(s => s.ServiceDate));
        }

        public async Task<ObservableCollection<Service>> GetMostRecentOrUpcomingPublishedService()
        {
            await _dbConnection;
            await _db.GetItemsAsync<Service>("");

            var allServices = await _db.GetItemsAsync<Service>();

            // Published services only, newest first.
            var posted = allServices.OrderByDescending(x => x.ServiceDate).Where(x => x.IsServicePublished).ToList();

            // A service counts as upcoming while its end date is later than the time GetJeffTime
            // gives.
            var upcoming = posted.Where(x => x.UpcomingServiceEndDate > DateTimeUtil.Main.GetJeffTime()).ToList();

            // When any service is upcoming, all upcoming ones are returned oldest first. Otherwise
            // only the newest published service is returned, or an empty collection if none is
            // published.
            if (upcoming.Count > 0)
            {
                return new ObservableCollection<Service>(upcoming.OrderBy(s => s.ServiceDate));
            }

            return new ObservableCollection<Service>(posted.Take(1));
        }

        /// <summary>
        /// Takes the recordCount newest published services. With removeFirstElement and at least
        /// two results, it drops every upcoming service in that list, or the newest one if none is
        /// upcoming. For example, three results with none upcoming leave the two older ones.
        /// </summary>
        public async Task<ObservableCollection<Service>> GetLatestPublishedServices(int recordCount, bool removeFirstElement = false)
        {
            await _dbConnection;
            var services = await _db.GetItemsAsync<Service>();
            var list = services.OrderByDescending(x => x.ServiceDate).Where(x => x.IsServicePublished).Take(recordCount).ToList();

            if (removeFirstElement && list.Count > 1)
            {
                var listServcies = list.Where(x => x.UpcomingServiceEndDate > DateTimeUtil.Main.GetJeffTime()).ToList();
                if (listServcies.Count == 0)
                {
                    listServcies = list.Take(1).ToList();
                }

                listServcies.ForEach(u => list.Remove(u));
            }

            return new ObservableCollection<Service>(list);
        }

        /// <summary>
        /// Works like the overload above, but it also requires ServiceTypeId 0 and the caller's
        /// predicate before Take, so recordCount applies after all filters.
        /// </summary>
        public async Task<ObservableCollection<Service>> GetLatestPublishedServices(int recordCount, Func<Service, bool> predicate, bool removeFirstElement = false)
        {
            await _dbConnection;
            var services = await _db.GetItemsAsync<Service>();

            var list = services.OrderByDescending(x => x.ServiceDate).Where(x => x.IsServicePublished && x.ServiceTypeId == 0).Where(predicate).Take(recordCount).ToList();

            if (removeFirstElement && list.Count > 1)
            {
                var listServcies = list.Where(x => x.UpcomingServiceEndDate > DateTimeUtil.Main.GetJeffTime()).ToList();
                if (listServcies.Count == 0)
                {
                    listServcies = list.Take(1).ToList();
                }

                listServcies.ForEach(u => list.Remove(u));
            }

            return new ObservableCollection<Service>(list);
        }

        public async Task<Service> GetServiceById(int serviceId)
        {
            await _dbConnection;
            return await _db.GetItemAsync<Service>(x => x.ServiceId == serviceId);
        }

        public async Task<List<Service>> GetPreviousServices(Service item)
        {
            await _dbConnection;
            // Without a TapeDate there is nothing to match, so the list is empty. Otherwise it
            // returns published services with the same TapeDate, compared through ToUpper,
            // excluding the item itself, newest first. Services with a null TapeDate never match.
            if (!String.IsNullOrEmpty(item.TapeDate))
            {
                var services = await _db.GetItemsAsync<Service>();
                return services.OrderByDescending(x => x.ServiceDate).Where(x => x.IsServicePublished).Where(x => x.TapeDate?.ToUpper()==item.TapeDate.ToUpper()).Where(x=> x.ServiceId!=item.ServiceId).ToList();
            }
            return new List<Service>();
        }

        public async Task<List<Service>> SearchServices(string searchText)
        {
            await _dbConnection;
            // Single quotes in the text are doubled, the SQL way to write a quote inside a
            // literal. The query matches title, tag-free letter text or tape date, and excludes
            // service types 1 and 2. A null searchText formats as empty, giving the pattern '%%'.
            string sqlQuery = String.Format("select * from Service where (TapeTitle like '%{0}%' or HtmlFreeLetter like '%{0}%' or TapeDate like '%{0}%') and ServiceTypeId NOT IN (1,2)", searchText?.Replace("'", "''"));

            var searchResult = await _db.GetItemsAsync<Service>(sqlQuery);

            // Regex.Escape makes the text match literally in the highlighting below, e.g. 'a.b'
            // becomes 'a\.b' and matches only 'a.b'.
            var escapedSearchText = searchText != null ? Regex.Escape(searchText) : null;

            var list = searchResult.Select(c =>
            {
                // The negative lookbehind rejects a match preceded by '<' with no '>' after it,
                // that is, one inside a tag, so tag names and attributes in the letter are never
                // wrapped in mark tags.
                var normalizedSearchValue = $"(?<!<[^>]*){escapedSearchText}";

                    // The tape date is upper-cased before marking, so its snippet shows in upper
                    // case.
                    c.TapeDateSnippet = !string.IsNullOrEmpty(c.TapeDate) ?
                    Regex.Replace(c.TapeDate.ToUpper(), escapedSearchText, (m) => SearchResultMarker(m.Value), RegexOptions.IgnoreCase) : null;

                    c.TapeTitleSnippet = !string.IsNullOrEmpty(c.TapeTitle) ?
                    Regex.Replace(c.TapeTitle, escapedSearchText, (m) => SearchResultMarker(m.Value), RegexOptions.IgnoreCase) : null;

                    // Letter is overwritten in place with the marked-up HTML, and the paragraph
                    // search below reads the marks from it.
                    c.Letter = !string.IsNullOrEmpty(c.Letter) ?
                    Regex.Replace(c.Letter, normalizedSearchValue, (m) => SearchResultMarkerHtml(m.Value), RegexOptions.IgnoreCase) : null;

                    if (c.Letter != null)
                    {
                        // Paragraphs containing a mark tag are the ones that matched. The first
                        // one becomes the snippet, stripped of tags and re-marked with the plainer
                        // marker.
                        var paragraphs = GetAllParagraphsFromHtml(c.Letter);
                        if (paragraphs.Count > 0)
                        {
                            var doesLetterHasSearchValue = paragraphs.Where(p => p.Contains("<mark")).ToList();

                            // first result
                            if (doesLetterHasSearchValue.Count > 0)
                                c.LetterTextSnippet = Regex.Replace(StripHTML(doesLetterHasSearchValue[0]), escapedSearchText, (m) => SearchResultMarker(m.Value), RegexOptions.IgnoreCase);

                            // Counts the marks in the other matching paragraphs, so two further
                            // paragraphs with 2 and 1 matches give '+ 3 more results'.
                            if (doesLetterHasSearchValue.Count > 1)
                            {
                                var otherSearchResults = doesLetterHasSearchValue.Skip(1).ToList();

                                int otherSearchResultsCount = new Regex("<mark").Matches(string.Join(" ", otherSearchResults)).Count;
                                c.AdditionalSearchResultsCount += "+ " + otherSearchResultsCount.ToString() + " more result" + (otherSearchResultsCount == 1 ? "" : "s");
                            }
                        }
                    }

                return c;
            }).ToList();

            // The publish filter and ordering run after highlighting, so unpublished rows are
            // marked up and then dropped.
            return list.Where(s => s.IsServicePublished).OrderByDescending(service => service.ServiceDate).ToList();
        }

        /// <summary>
        /// Returns each match of a div, p, li or center element, tags included. The lazy body ends
        /// at the first closing tag of any listed name, so
        /// '&lt;div&gt;&lt;p&gt;x&lt;/p&gt;&lt;/div&gt;' yields '&lt;div&gt;&lt;p&gt;x&lt;/p&gt;'.
        /// Without RegexOptions.Singleline, '.' stops at newlines, so elements spanning lines are
        /// not matched.
        /// </summary>
        public List<string> GetAllParagraphsFromHtml(string HtmlContent)
        {
            var htmlTags = new string[] { "div", "p", "li", "center" };

            var joinedTags = string.Join("|", htmlTags);
            string pattern = $@"<\s*(?:{joinedTags})[^>]*>(.*?)<\s*\/\s*(?:{joinedTags})\s*>";

            return Regex.Matches(HtmlContent, pattern).Cast<Match>().Select(m => m.Value).ToList();
        }

        /// <summary>
        /// The plain marker for short snippets sets only a background in the theme's accent colour.
        /// </summary>
        public string SearchResultMarker(string value)
        {
            var styles = new Dictionary<string, string>
            {
                { "background-color", ThemeAgent.Main.color("PrimaryAccentColor") }
            };

            return SearchResultMarker(styles, value);
        }

        /// <summary>
        /// The fuller marker for the letter HTML adds padding, a text colour and rounded corners to
        /// the same accent background.
        /// </summary>
        public string SearchResultMarkerHtml(string value)
        {
            var styles = new Dictionary<string, string>
            {
                { "padding", "0px 2px" },
                { "color", ThemeAgent.Main.color("SearchMarkColor") },
                { "background-color", ThemeAgent.Main.color("PrimaryAccentColor") },
                { "border-radius", "3px" }
            };

            return SearchResultMarker(styles, value);
        }

        /// <summary>
        /// Joins the styles as key:value pairs separated by semicolons; for example, padding 0px
        /// 2px and border-radius 3px around 'x' give "&lt;mark style='padding:0px
        /// 2px;border-radius:3px'&gt;x&lt;/mark&gt;".
        /// </summary>
        public string SearchResultMarker(Dictionary<string, string> styles, string value)
        {
            return string.Format("<mark style='" + string.Join(";", styles.Select(s => s.Key + ":" + s.Value)) + "'>{0}</mark>", value);
        }

        /// <summary>
        /// Removes everything from each '&lt;' to the nearest '&gt;' and, unlike HtmlFreeLetter,
        /// leaves entities such as &amp;amp; encoded.
        /// </summary>
        public static string StripHTML(string input)
        {
            return Regex.Replace(input, "<.*?>", string.Empty);
        }
    }
}
