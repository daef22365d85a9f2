using System;
using System.IO;
using SQLite;

namespace MimeTor.Data
{
    public static class DbConstants
    {
        /// <summary>
        /// The version is part of the file name, so renaming it starts over with a new, empty
        /// database.
        /// </summary>
        public const string ContentDatabaseFilename = "Content-v1.db3";

        public const SQLiteOpenFlags Flags =
        //open the database in read/write mode
        SQLiteOpenFlags.ReadWrite |
        //create the database if it doesn't exist
        SQLiteOpenFlags.Create |
        //enable multi-threaded database access
        SQLiteOpenFlags.SharedCache;

        /// <summary>
        /// This resolves to the app's local data folder, which differs from one platform to
        /// another.
        /// </summary>
        public static string ContentDatabasePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ContentDatabaseFilename);
    }

}
