using System;
using MimeTor.Models;
using MimeTor.Data;
using System.Linq.Expressions;
using System.Net.Http;
using MimeTor.Api;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using System.Threading.Tasks;

namespace MimeTor.Services
{
    /// <summary>
    /// Keeps local copies of posted notices in step with the web manifest and drops notices no
    /// longer listed.
    /// </summary>
    public class NotificationService : INotificationService
    {
        private IBlobService _blobService;
        private IDatabaseService _databaseService;

        private BtContentDatabase _db;
        // Every method awaits the connection first, so none runs before _db is set.
        private Task _dbConnection;

        public NotificationService(IBlobService blobService, IDatabaseService databaseService)
        {
            _blobService = blobService;
            _databaseService = databaseService;
            // Not awaited here; _db is null until the shared instance has been obtained.
            _dbConnection = InitDbConnection();
        }

        private async Task InitDbConnection()
        {
            _db = await _databaseService.GetInstance();
        }

        private Task _refresh;

        /// <summary>
        /// A caller that asks while a refresh runs shares it, so two never store the same notice.
        /// </summary>
        public Task GetLatesNotificationsFromWebAsync()
        {
            if (_refresh == null || _refresh.IsCompleted)
                _refresh = RefreshNotificationsFromWebAsync();
            return _refresh;
        }

        private async Task RefreshNotificationsFromWebAsync()
        {
            await _dbConnection;
            NotificationManifest manifest = await _blobService.GetBlobData<NotificationManifest>(ApiConstants.BlobStorageUrl, ApiConstants.NotificationManifestUrl, ApiConstants.BlobStorageSas);
            // A manifest with no postings returns before anything is deleted, so local notices
            // stay as they are.
            if (manifest.Postings == null)
                return;

            // Begins as every stored notice; each one still in the manifest is taken out, and what
            // is left at the end gets deleted.
            var OldList = await _db.GetItemsAsync<NotifItem>();

            // look for new/updated notices
            foreach (NotifItem item in manifest.Postings)
            {
                NotifItem existingItem = await _db.GetItemAsync<NotifItem>(x => x.PageId == item.PageId);
                // An unchanged hash means the stored notice is current, so the download is
                // skipped.
                if (existingItem != null && item.FileHash == existingItem.FileHash)
                {
                    // we already have the latest notif - do nothing
                    NotifItem fitem = OldList.FirstOrDefault(x => x.PageId == item.PageId);
                    OldList.Remove(fitem);
                    continue;
                }
                else if (existingItem != null && item.FileHash != existingItem.FileHash)
                {
                    NotifItem fitem = OldList.FirstOrDefault(x => x.PageId == item.PageId);
                    OldList.Remove(fitem);
                }

                try
                {
                    // The page ID is put into the manifest's URL template and the {SAS}
                    // placeholder is emptied, because the SAS is passed on its own.
                    var n = await ApiUtil.GetBlobFile<Notification>(
                        manifest.BaseUrl.Replace("{PAGEID}", item.PageId.ToString()).Replace("{SAS}", ""),
                        ApiConstants.BlobStorageSas
                    );

                    await _db.SaveItemAsync(n, x => x.PageId == n.PageId);

                }
                catch (Exception ex)
                {
                    // failed file: the manifest entry keeps its old hash, or none, so the next
                    // sync downloads the notice again.
                    App.Log.Error(ex, "Downloading notice {0} failed", item.PageId);
                    continue;
                }
                // The manifest entry is saved once the notice is stored, recording its hash.
                if (existingItem== null)
                    await _db.SaveItemAsync(item, x => x.PageId == item.PageId);
                else
                    await _db.UpdateItemAsync(item);
            }
            // remove any old notices
            
            foreach(NotifItem itemOld in OldList)
            {
                // The index entry and the notice body are deleted together so no orphaned notice
                // remains.
                await _db.DeleteItemAsync<NotifItem>(x => x.PageId == itemOld.PageId);
                await _db.DeleteItemAsync<Notification>(s => s.PageId == itemOld.PageId);
            }
        }


        public async Task<ObservableCollection<Notification>> GetLatestNotificationsAsync(int recordCount)
        {
            await _dbConnection;
            var allnotices = await _db.GetItemsAsync<Notification>();
            // Newest first, keeps only published notices, then takes at most recordCount.
            var notices = allnotices.OrderByDescending(s => s.PublishDate).Where(n => n.IsNotificationPublished).Take(recordCount);

            return new ObservableCollection<Notification>(notices);
        }

        public async Task<ObservableCollection<Notification>> GetNotificationsAsync()
        {
            await _dbConnection;
            var notices = await _db.GetItemsAsync<Notification>();
            return new ObservableCollection<Notification>(notices);
        }

        /// <summary>
        /// async void: the caller cannot await the update or see its errors.
        /// </summary>
        public async void updateNotification(Notification n)
        {
            await _dbConnection;
            await _db.UpdateItemAsync(n);
        }
    }
}
