/*
 * The church services a page can ask for: stored lists, the upcoming or latest published ones, one
 * by id, earlier ones, text searches, a download from the web, and HTML and search-marking
 * helpers.
 */
using MimeTor.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace MimeTor.Services
{
    public interface IChurchServiceProvider
    {
        Task<ObservableCollection<Service>> GetLatestServicesAsync(int recordCount);
        /// <summary>
        /// MainPageModel awaits this and then reads the lists again, so the method returns no
        /// services itself.
        /// </summary>
        Task GetLatestServicesFromWebAsync();
        Task<ObservableCollection<Service>> GetServicesAsync();
        Task<ObservableCollection<Service>> GetMostRecentOrUpcomingPublishedService();
        /// <summary>
        /// MainPageModel asks for PreviousServicesCount services with removeFirstElement set to
        /// true; the flag defaults to false.
        /// </summary>
        Task<ObservableCollection<Service>> GetLatestPublishedServices(int recordCount, bool removeFirstElement = false);
        Task<ObservableCollection<Service>> GetLatestPublishedServices(int recordCount, Func<Service, bool> predicate, bool removeFirstElement = false);
        Task<Service> GetServiceById(int serviceId);
        Task<List<Service>> GetPreviousServices(Service item);
        Task<List<Service>> SearchServices(string searchText);
        List<string> GetAllParagraphsFromHtml(string HtmlContent);
        string SearchResultMarker(string value);
        string SearchResultMarkerHtml(string value);
        string SearchResultMarker(Dictionary<string, string> styles, string value);
    }
}
