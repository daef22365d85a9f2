using Xamarin.Forms;

namespace GALRERA.Util
{
    /// <summary>
    /// Typed reads of the app's stored properties.
    /// </summary>
    public class Preference
    {
        public static Preference DefaultPreference { get; } = new Preference();

        /// <summary>
        /// The stored value of key, or defaultValue while none is stored as a bool.
        /// </summary>
        public bool GetBoolean(string key, bool defaultValue)
        {
            var properties = Application.Current.Properties;
            return properties.TryGetValue(key, out var value) && value is bool stored ? stored : defaultValue;
        }
    }
}
