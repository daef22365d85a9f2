using GALRERA.Data.Interface;
using GALRERA.Util;

namespace MimeTor.Manager
{
    /// <summary>
    /// A manager of one database: opened when the manager is initialised, closed by CloseDB. A
    /// shared connection is left for its owner to close; CloseAndUnsubscribe ends the manager and
    /// closes its connection either way.
    /// </summary>
    public abstract class DatabaseManager
    {
        protected readonly IDataBaseConnection Connection;
        readonly bool shared;

        protected DatabaseManager(IDataBaseConnection connection, bool shared = false)
        {
            Connection = connection;
            this.shared = shared;
            Connection.Open();
        }

        protected DatabaseManager(string fileName) : this(new DBConnection(fileName))
        {
        }

        public void CloseDB()
        {
            if (!shared)
                Connection.Close();
        }

        public void CloseAndUnsubscribe()
        {
            Connection.Close();
        }
    }
}
