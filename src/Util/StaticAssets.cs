using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using MimeTor.Models;

using Newtonsoft.Json;

using GALRERA.Util;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace MimeTor.Util
{
    /// <summary>
    /// A utility class for retrieving static assets from the main assembly.
    /// No reliance on injection or other navigations through code.
    /// </summary>
    public sealed class StaticAssets
    {
        public static StaticAssets Main { get { return Nested.Main; } }
        private sealed class Nested
        {
            static Nested() { }
            internal static readonly StaticAssets Main = new StaticAssets();
        }

        private StaticAssets() { }

        public string ImageForPlatformAndTheme(string iOSLight, string iOSDark, string droidLight, string droidDark)
        {
            // Any other platform gets an empty image name.
            if (Device.RuntimePlatform == Device.iOS)
                return DeviceSystem.Main.IsDarkMode ? iOSDark : iOSLight;
            if (Device.RuntimePlatform == Device.Android)
                return DeviceSystem.Main.IsDarkMode ? droidDark : droidLight;
            return "";
        }

        public string ReadResource(string filename)
        {
            // Names without a dot are rejected before searching, since manifest names end in an
            // extension.
            if (filename.Contains("."))
            {
                try
                {
                    var assembly = Assembly.GetExecutingAssembly();
                    // Matching is by suffix. Single throws when none match or when several do;
                    // that is caught below, so callers get "".
                    string resourceName = assembly.GetManifestResourceNames().Single(str => str.EndsWith(filename));

                    using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
                catch (Exception err)
                {
                    App.Log.Error(err, "");
                }
            }
            else
            {
                // Both failure paths return an empty string instead of throwing.
                App.Log.Information("Invalid filename. Did you forget the file extension?");
            }
            return "";
        }

        /// <summary>
        /// Replaces all ${Tags} in a given string with the dictionary pair.
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="str"></param>
        /// <returns>replaced string</returns>
        public string ReplaceDictionaryValues(string str, Dictionary<string, string> dict = null)
        {
            var result = str;
            if (dict != null)
                foreach (var kvp in dict)
                    result = result.Replace("${" + kvp.Key + "}", kvp.Value);
            return result;
        }

        /// <summary>
        /// These helpers prefix the resource folder, e.g. "a.html" is looked up as a name ending in
        /// "Static.HTML.a.html".
        /// </summary>
        public string Html(string filename, Dictionary<string, string> dict = null)
        {
            return ReplaceDictionaryValues(ReadResource($"Static.HTML.{filename}"), dict);
        }
        public string Css(string filename, Dictionary<string, string> dict = null)
        {
            return ReplaceDictionaryValues(ReadResource($"Static.CSS.{filename}"), dict);
        }
        public string JavaScript(string filename, Dictionary<string, string> dict = null)
        {
            return ReplaceDictionaryValues(ReadResource($"Static.JavaScript.{filename}"), dict);
        }
        public string StaticFile(string filename, Dictionary<string, string> dict = null)
        {
            return ReplaceDictionaryValues(ReadResource($"Static.{filename}"), dict);
        }

        public ServicesInstallPackage GetServicesInstallPackage()
        {
            return JsonConvert.DeserializeObject<ServicesInstallPackage>(StaticFile("JSON.services-install-package.json"));
        }

        public string FontBase64(string filename)
        {
            // The resource's bytes are encoded as they are, since a font is binary and not text;
            // like ReadResource, a missing resource gives "".
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                string resourceName = assembly.GetManifestResourceNames().Single(str => str.EndsWith($"Static.Fonts.{filename}"));
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                using (var fontBytes = new MemoryStream())
                {
                    stream.CopyTo(fontBytes);
                    return Convert.ToBase64String(fontBytes.ToArray());
                }
            }
            catch (Exception err)
            {
                App.Log.Error(err, "");
            }
            return "";
        }

        /// <summary>
        /// Inserts content into an HTML page.
        /// - Injects the given CSS styles.
        /// - Injects the given JS scripts along with jQuery.
        /// - Injects content from a given document HTML string.
        /// </summary>
        /// <param name="body">The page's nested HTML document</param>
        /// <param name="css">Any additional styles for the page</param>
        /// <param name="js">Any additional scripts for the page</param>
        /// <returns></returns>
        public string HtmlDocument(string body, string css, string js)
        {
            // The template is filled by string.Format: {0} body, {1} css, {2} js, {3} jQuery
            // source. Literal braces in the template must therefore be doubled, or Format throws
            // FormatException.
            return string.Format(Html("service-index.html"), body, css, js, JavaScript("jquery-3.6.0.min.js"));
        }

        /// <summary>
        /// Displays a "service letter" corresponding to one service in one serialized
        /// sermon broadcast. The page provides links to go to the next sermon out of
        /// the 13 in a given broadcast, links to play the sermon's audio file, the date
        /// and title of the audio/sermon, and directions to the tabernacle.
        /// </summary>
        /// <param name="letterContents">HTML content for the service letter</param>
        /// <param name="serviceDate">HTML content showing the date of the service</param>
        /// <param name="serviceTimeAndLocation">HTML content giving the time and location of the service</param>
        /// <param name="TapeDate">HTML content giving the date of the sermon taped at this service</param>
        /// <param name="TapeTitle">HTML content of the title of the sermon</param>
        /// <param name="TapeLength">HTML content of the length, or duration, of the sermon's audio file</param>
        /// <param name="directionsLink">"Go to Tabernacle Directions" (only shown on web)</param>
        /// <param name="TableLink">"Go to TableUpdate"</param>
        /// <param name="audioPlayerLink">"Go to Audio Player" (only shown on web)</param>
        /// <param name="previousServicesList">Listing the different services in the sermon (Monday-Saturday) with links to view them</param>
        /// <param name="audioPlayerItems">"Listen" and "Download" buttons</param>
        /// <returns></returns>
        public string ServiceLetterPageHtml(
            string letterContents,
            string serviceDate,
            string serviceTimeAndLocation,
            string TapeDate,
            string TapeTitle,
            string TapeLength,
            string directionsLink,
            string TableLink,
            string audioPlayerLink,
            string previousServicesList,
            string audioPlayerItems,
            string letterWatermarkIcon
        )
        {
            // Arguments map to {0} through {11} in the order listed, ending with the watermark
            // icon at {11}. Reordering the parameters changes what the template shows.
            return string.Format(Html("letter-page.html"),
                letterContents,
                serviceDate,
                serviceTimeAndLocation,
                TapeDate,
                TapeTitle,
                TapeLength,
                directionsLink,
                TableLink,
                audioPlayerLink,
                previousServicesList,
                audioPlayerItems,
                letterWatermarkIcon
            );
        }

        /// <summary>
        /// Displays an "event" such as a Conference or Camp Meeting. Events are
        /// shown as a brief page via this method, and registration for those
        /// events is handled by separate screens.
        /// </summary>
        /// <param name="serviceTypeWatermark">Image URL for watermark (el Shaddai/Holy ghost)</param>
        /// <param name="eventTitle">Name of the event (e.g., "Library Conference")</param>
        /// <param name="eventDate">Date range of the event</param>
        /// <param name="eventTimes">Times the event will be held.</param>
        /// <param name="serviceLocation">Where the event will be held.</param>
        /// <param name="letterContents">Description or details of the event</param>
        /// <param name="registerButton">"Register Now" button that links to register page</param>
        /// <returns></returns>
        public string ServiceEventPageHtml(
            string serviceTypeWatermark,
            string eventTitle,
            string eventDate,
            string eventTimes,
            string serviceLocation,
            string letterContents,
            string registerButton)
        {
            // Template placeholders run from {0} for the watermark to {6} for the register button.
            return string.Format(Html("event-page.html"),
              serviceTypeWatermark,
              eventTitle,
              eventDate,
              eventTimes,
              serviceLocation,
              letterContents,
              registerButton);
        }
    }
}
