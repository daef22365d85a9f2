/*
 * Manager of its own Preference.db3 database, opened by Init and closed by CloseDB.
 */
namespace MimeTor.Manager
{
    public class PreferenceManager : DatabaseManager
    {
        PreferenceManager() : base("Preference.db3")
        {
        }

        public static PreferenceManager Init()
        {
            return new PreferenceManager();
        }
    }
}
