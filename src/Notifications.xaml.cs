/*
 * Shows notifications whose local publish date has already passed, newest first, with the page
 * bound to itself. Loading happens in two passes: cached database rows are shown first, then the
 * notification service fetches from the web and the database is re-read to replace the list.
 * Tapping a link label opens that notification's content link in a browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit;
using MimeTor.Data;
using MimeTor.Models;
using MimeTor.PageModels.Base;
using MimeTor.Services;
using System.Threading.Tasks;

namespace MimeTor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notifications : ContentPage
    {
        private IList<Notification> _notifs;
        public IList<Notification> Notifs
        {
            get
            {
                return _notifs;
            }
            set
            {
                // Raising the change only for a new list reference lets the binding redraw after
                // each load pass.
                if (value != _notifs)
                {
                    _notifs = value;

                    OnPropertyChanged(nameof(Notifs));
                }
            }
        }

        public Notifications()
        {
            InitializeComponent();
            BindingContext = this;
            // The constructor does not wait for this load, so the list stays empty until the first
            // database read finishes.
            LoadNotifications();
        }

        private async void LoadNotifications()
        {
            var db = await BtContentDatabase.Instance;

            var notifs = await db.GetItemsAsync<Notification>();

            // Future-dated items are hidden until their local publish time arrives.
            notifs = notifs.Where(n => n.LocalPublishDate < DateTime.Now).ToList();

            Notifs = notifs.OrderByDescending(n => n.LocalPublishDate).ToList();

            var newNotifs = await RefreshNotificationCollection();

            newNotifs = newNotifs.Where(n => n.LocalPublishDate < DateTime.Now).ToList();

            // Re-sorting by LocalPublishDate replaces the PublishDate ordering the refresh
            // returned.
            Notifs = newNotifs.OrderByDescending(n => n.LocalPublishDate).ToList();
        }

        private async Task<List<Notification>> RefreshNotificationCollection()
        {
            var db = await BtContentDatabase.Instance;
            await PageModelLocator.Resolve<INotificationService>().GetLatesNotificationsFromWebAsync();

            var updatedNotifs = await db.GetItemsAsync<Notification>();

            return updatedNotifs.OrderByDescending(n => n.PublishDate).ToList();
        }

        private void NotificationLinkClicked(object sender, EventArgs e)
        {
            // The tapped label's BindingContext is the notification row it belongs to.
            Notification notification = ((Label)sender).BindingContext as Notification;
            GALRERA.Util.DeviceSystem.Main.OpenBrowser(notification.ContentLink);
        }
    }
}
