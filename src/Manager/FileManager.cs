/*
 * Manager of its own File.db3 database, opened when Init creates it.
 */
namespace MimeTor.Manager
{
    public class FileManager : DatabaseManager
    {
        FileManager() : base("File.db3")
        {
        }

        public static FileManager Init()
        {
            return new FileManager();
        }
    }
}
