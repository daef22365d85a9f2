/*
 * Manager on the shared Reading connection; its CloseDB leaves that connection open for its owner.
 */
using GALRERA.Util;

namespace MimeTor.Manager
{
    public class ReadingManager : DatabaseManager
    {
        ReadingManager() : base(DBConnection.Reading, shared: true)
        {
        }

        public static ReadingManager Init()
        {
            return new ReadingManager();
        }
    }
}
