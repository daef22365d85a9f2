/*
 * Opens the app's content database as the shared static connection. On the first await of
 * Instance, it creates every table the app stores in SQLite and then hands back the repository.
 */
using MimeTor.Models;
using SQLite;
using System;

namespace MimeTor.Data
{
    public class BtContentDatabase : DataRepository
    {
        public BtContentDatabase()
        {
            Database = new SQLiteAsyncConnection(DbConstants.ContentDatabasePath, DbConstants.Flags);
        }

        public static readonly AsyncLazy<BtContentDatabase> Instance = new AsyncLazy<BtContentDatabase>(async () =>
        {
            // Constructing first matters here: the constructor assigns the static Database that
            // the CreateTableAsync calls below use. Each table is created only if it does not
            // already exist.
            var instance = new BtContentDatabase();

            // Auth Table
            await Database.CreateTableAsync<Preferences>();

            // Services Table
            await Database.CreateTableAsync<Service>();

            // Notifications Table
            await Database.CreateTableAsync<Notification>();

            // Registrations Table
            await Database.CreateTableAsync<Registration>();

            // SyncEngine specific tables
            await Database.CreateTableAsync<PostingItem>();
            await Database.CreateTableAsync<NotifItem>();
            await Database.CreateTableAsync<NotificationsViewed>();
            await Database.CreateTableAsync<LocalNotificationMessage>();
            await Database.CreateTableAsync<TabernacleAudio>();
            return instance;
        });

    }
}
