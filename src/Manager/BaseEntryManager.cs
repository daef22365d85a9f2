namespace MimeTor.Manager
{
    public class BaseEntryManager : DatabaseManager
    {
        BaseEntryManager() : base("BaseEntry.db3")
        {
        }

        /// <summary>
        /// The base entries keep one database; closing all of them closes it.
        /// </summary>
        public void CloseAllDB()
        {
            CloseDB();
        }

        public static BaseEntryManager Init()
        {
            return new BaseEntryManager();
        }
    }
}
