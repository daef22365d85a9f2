/*
 * Manager on the shared TapedService connection, so its CloseDB leaves that connection open for
 * its owner.
 */
using GALRERA.Util;

namespace MimeTor.Manager
{
    public class GospelTapingManager : DatabaseManager
    {
        GospelTapingManager() : base(DBConnection.TapedService, shared: true)
        {
        }

        public static GospelTapingManager Init()
        {
            return new GospelTapingManager();
        }
    }
}
