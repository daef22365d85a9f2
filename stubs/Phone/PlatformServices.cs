// Part of the phone stand-in: the platform services that Xamarin.Forms asks a phone for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MimeTor.Phone
{
    sealed class PlatformServices : IPlatformServices
    {
        static readonly HttpClient client = new HttpClient();
        readonly MainThread mainThread;

        public PlatformServices(MainThread mainThread)
        {
            this.mainThread = mainThread;
        }

        // MIMETOR_PLATFORM: "Android" (the default) or "iOS".
        public string RuntimePlatform => Environment.GetEnvironmentVariable("MIMETOR_PLATFORM") ?? Device.Android;

        // MIMETOR_THEME: the system theme, "Light" (the default), "Dark" or "Unspecified".
        public OSAppTheme RequestedTheme => Enum.TryParse<OSAppTheme>(Environment.GetEnvironmentVariable("MIMETOR_THEME"), true, out var theme) ? theme : OSAppTheme.Light;

        public bool IsInvokeRequired => !mainThread.IsCurrent;

        public void BeginInvokeOnMainThread(Action action) => mainThread.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => mainThread.StartTimer(interval, callback);

        /// <summary>
        /// Only prints the address, unlike Xamarin.Forms on Android or iOS, which opens it in the
        /// system browser or the app that handles it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("open " + uri.OriginalString);

        public Ticker CreateTicker() => new PhoneTicker(mainThread);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Large => 22,
            NamedSize.Title => 28,
            _ => 16
        };

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            await client.GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws, unlike the Android and iOS platforms, which return a store in the app's isolated
        /// storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the phone stand-in");

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Gives a zero size for every view, where the platforms measure the native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));

        sealed class PhoneTicker : Ticker
        {
            readonly MainThread mainThread;
            bool enabled;

            public PhoneTicker(MainThread mainThread)
            {
                this.mainThread = mainThread;
            }

            protected override void EnableTimer()
            {
                enabled = true;
                mainThread.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (enabled)
                        SendSignals();
                    return enabled;
                });
            }

            protected override void DisableTimer() => enabled = false;
        }
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary, unlike Android and iOS, which fill it with the built-in text
        /// styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    sealed class PhoneDeviceInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Width, Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Height);
        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);
        /// <summary>
        /// A fixed density of 3, where a device reports its own.
        /// </summary>
        public override double ScalingFactor => 3;
    }

    /// <summary>
    /// Application.Properties, kept as a JSON file in the app's data folder; each value with its
    /// type, so a stored bool comes back a bool.
    /// </summary>
    sealed class PropertiesStore : IDeserializer
    {
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PropertyStore.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();
            if (File.Exists(FilePath))
            {
                var stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
                foreach (var (key, value) in stored)
                    properties[key] = Convert.ChangeType(value[1], Type.GetType(value[0]), System.Globalization.CultureInfo.InvariantCulture);
            }
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var stored = properties.Where(p => p.Value != null).ToDictionary(
                p => p.Key,
                p => new[] { p.Value.GetType().FullName, Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture) });
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(stored));
            return Task.CompletedTask;
        }
    }
}
