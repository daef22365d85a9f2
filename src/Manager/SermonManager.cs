/*
 * Manager of its own Sermon.db3 database, opened when Init creates a manager.
 */
namespace MimeTor.Manager
{
    public class SermonManager : DatabaseManager
    {
        SermonManager() : base("Sermon.db3")
        {
        }

        public static SermonManager Init()
        {
            return new SermonManager();
        }
    }
}
