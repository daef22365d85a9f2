// Stand-in for Xamarin.Essentials (its netstandard build throws for every member the app calls):
// the members the app calls, answered from this machine and from settings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        // The app's assembly is the one that holds the running Application.
        static Assembly AppAssembly => (Xamarin.Forms.Application.Current?.GetType() ?? typeof(AppInfo)).Assembly;

        public static string PackageName => AppAssembly.GetName().Name;

        public static string VersionString => AppAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
            ?? AppAssembly.GetName().Version.ToString(3);

        public static string BuildString
        {
            get
            {
                var fileVersion = AppAssembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version;
                return fileVersion == null ? "0" : new Version(fileVersion).Revision.ToString();
            }
        }
    }

    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess =>
            NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.None;
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// The phone's screen in pixels, from MIMETOR_SCREEN ("WIDTHxHEIGHT").
        /// </summary>
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var size = (Environment.GetEnvironmentVariable("MIMETOR_SCREEN") ?? "1080x2340").Split('x');
                return new DisplayInfo(double.Parse(size[0]), double.Parse(size[1]));
            }
        }

        public static bool KeepScreenOn { get; set; }
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// The phone's system version, from MIMETOR_OS_VERSION.
        /// </summary>
        public static Version Version => new Version(Environment.GetEnvironmentVariable("MIMETOR_OS_VERSION") ?? "14.0");
    }

    public static class MainThread
    {
    }

    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult(IDictionary<string, string> properties)
        {
            Properties = new Dictionary<string, string>(properties);
        }

        public Dictionary<string, string> Properties { get; }

        /// <summary>
        /// The value of a returned parameter, or null when the address did not carry it.
        /// </summary>
        public string Get(string key) => Properties.TryGetValue(key, out var value) ? value : null;
    }

    public static class WebAuthenticator
    {
        /// <summary>
        /// The phone's browser with a member signing in: follows the start address until the
        /// provider redirects to the callback address, and returns that address's parameters.
        /// </summary>
        public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            var handler = new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() };
            using (var browser = new HttpClient(handler))
            {
                var address = url;
                for (var hop = 0; hop < 10; hop++)
                {
                    var response = await browser.GetAsync(address);
                    var location = response.Headers.Location;
                    if (location == null)
                        break;
                    address = location.IsAbsoluteUri ? location : new Uri(address, location);
                    if (address.AbsoluteUri.StartsWith(callbackUrl.AbsoluteUri, StringComparison.OrdinalIgnoreCase))
                        return new WebAuthenticatorResult(Parameters(address));
                }
            }
            throw new TaskCanceledException("The sign-in did not return to " + callbackUrl);
        }

        static IDictionary<string, string> Parameters(Uri address)
        {
            var parameters = new Dictionary<string, string>();
            var parts = (address.Query.TrimStart('?') + "&" + address.Fragment.TrimStart('#')).Split('&');
            foreach (var part in parts.Where(p => p.Length > 0))
            {
                var pair = part.Split(new[] { '=' }, 2);
                parameters[WebUtility.UrlDecode(pair[0])] = pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : "";
            }
            return parameters;
        }
    }
}
