/*
 * On initialisation, Notifs is filled twice: first from the notices already stored, so the page
 * has content straight away, then again after a download from the web. A failed download is
 * logged, and the second read still runs and shows whatever is stored.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MimeTor.Models;
using MimeTor.PageModels.Base;
using MimeTor.Services;

namespace MimeTor.PageModels
{
    /// <summary>
    /// The published notices, newest first: the stored ones at once, then those of the content
    /// storage.
    /// </summary>
    public class NotificationsPageModel : PageModelBase
    {
        /// <summary>
        /// Upper bound passed to both reads of the stored notices.
        /// </summary>
        const int NoticesCount = 50;

        private IList<Notification> _notifs;
        public IList<Notification> Notifs
        {
            get { return _notifs; }
            set { SetProperty(ref _notifs, value); }
        }

        private readonly INotificationService _notificationService;

        public NotificationsPageModel(INotificationService notificationService)
        {
            _notificationService = notificationService;
        }

        public override async Task InitializeAsync(object navigationData = null)
        {
            Notifs = await _notificationService.GetLatestNotificationsAsync(NoticesCount);
            try
            {
                await _notificationService.GetLatesNotificationsFromWebAsync();
            }
            catch (Exception e)
            {
                App.Log.Error(e, "Refreshing the notices failed");
            }
            // Runs whether or not the download above succeeded.
            Notifs = await _notificationService.GetLatestNotificationsAsync(NoticesCount);
            await base.InitializeAsync(navigationData);
        }
    }
}
