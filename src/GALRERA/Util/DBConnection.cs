using System;
using System.Collections.Generic;
using System.IO;
using GALRERA.Data.Interface;
using SQLite;

namespace GALRERA.Util
{
    /// <summary>
    /// A SQLite database file in the app's data folder, opened on demand.
    /// </summary>
    public class DBConnection : IDataBaseConnection
    {
        /// <summary>
        /// Shared by the reading and the taped service managers, and closed by App after them.
        /// </summary>
        public static DBConnection Reading { get; } = new DBConnection("Reading.db3");
        public static DBConnection TapedService { get; } = new DBConnection("TapedService.db3");

        static readonly HashSet<string> openFiles = new HashSet<string>();

        readonly string fileName;
        SQLiteConnection connection;

        public DBConnection(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// The database files open now.
        /// </summary>
        public static IEnumerable<string> OpenFiles
        {
            get { lock (openFiles) return new List<string>(openFiles); }
        }

        public SQLiteConnection Open()
        {
            if (connection == null)
            {
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                Directory.CreateDirectory(folder);
                connection = new SQLiteConnection(Path.Combine(folder, fileName));
                lock (openFiles) openFiles.Add(fileName);
            }
            return connection;
        }

        public void Close()
        {
            connection?.Close();
            connection = null;
            lock (openFiles) openFiles.Remove(fileName);
        }
    }
}
