using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using MimeTor.Data;
using MimeTor.Interfaces;
using MimeTor.Models;
using MimeTor.Server;
using MimeTor.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MimeTor.Tests
{
    /// <summary>
    /// Each test gets the stub server on a free loopback port, the settings that point the app at
    /// it, a fresh data folder and an empty content database; the app runs on the one phone
    /// stand-in of the process.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        static readonly Lazy<Phone.Phone> shared = new Lazy<Phone.Phone>(() =>
        {
            var phone = new Phone.Phone();
            Xamarin.Forms.DependencyService.Register<IAppHandler, Phone.AppLauncher>();
            Xamarin.Forms.DependencyService.Register<INotificationManager, Phone.LocalNotifications>();
            return phone;
        });

        protected readonly Phone.Phone Phone = shared.Value;
        protected readonly StringWriter Printed = new StringWriter();
        readonly WebApplication server;
        readonly TextWriter console = Console.Out;

        protected AppTest()
        {
            var folder = Directory.CreateTempSubdirectory("mimetor-test-").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = StubServer.Build(port);
            server.StartAsync().GetAwaiter().GetResult();
            var url = "http://127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("MIMETOR_API_URL", url);
            Environment.SetEnvironmentVariable("MIMETOR_STORAGE_URL", url);
            Environment.SetEnvironmentVariable("MIMETOR_SSO_AUTHORITY", url + "/sso");
            ClearDatabase().GetAwaiter().GetResult();
            Console.SetOut(Printed);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            server.StopAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// The content database stays open for the process, so its rows are removed instead.
        /// </summary>
        static async Task ClearDatabase()
        {
            await BtContentDatabase.Instance;
            var db = DataRepository.Database;
            await db.DeleteAllAsync<Preferences>();
            await db.DeleteAllAsync<Service>();
            await db.DeleteAllAsync<Notification>();
            await db.DeleteAllAsync<Registration>();
            await db.DeleteAllAsync<PostingItem>();
            await db.DeleteAllAsync<NotifItem>();
            await db.DeleteAllAsync<LocalNotificationMessage>();
            await db.DeleteAllAsync<TabernacleAudio>();
        }

        /// <summary>
        /// Starts the app as the example does; on a first run it continues past the progress page.
        /// </summary>
        protected string Start(bool toMainPage = true)
        {
            var screen = Phone.Launch(() => new App());
            if (!toMainPage)
                return screen;
            if (screen.StartsWith("== ProgressView"))
            {
                Phone.WaitFor("Preparation Completed!");
                Phone.Do("tap continue");
            }
            // A bundled service that is always among the previous ones.
            return Phone.WaitFor("The Gate Of The Vineyard");
        }

        /// <summary>
        /// Runs a sync against a content storage whose manifests are the stub's but whose files
        /// can't be downloaded, then points the app at the stub again.
        /// </summary>
        protected static async Task SyncWithoutFiles(Func<Task> sync)
        {
            var stub = Environment.GetEnvironmentVariable("MIMETOR_STORAGE_URL");
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            await using var storage = builder.Build();
            storage.MapGet("/{kind}/manifest.json", async (string kind) =>
            {
                using var client = new HttpClient();
                var manifest = await client.GetStringAsync(stub + "/" + kind + "/manifest.json");
                return Results.Text(manifest.Replace(stub, "http://127.0.0.1:9"), "application/json");
            });
            await storage.StartAsync();
            Environment.SetEnvironmentVariable("MIMETOR_STORAGE_URL", storage.Urls.First());
            try
            {
                await sync();
            }
            finally
            {
                Environment.SetEnvironmentVariable("MIMETOR_STORAGE_URL", stub);
            }
        }

        protected static string[] Lines(string screen) => screen.Split(Environment.NewLine);

        protected static T Resolve<T>() where T : class => MimeTor.PageModels.Base.PageModelLocator.Resolve<T>();
    }
}
