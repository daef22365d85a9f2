/*
 * Opening and closing of one SQLite connection, as DBConnection implements it.
 */
using SQLite;

namespace GALRERA.Data.Interface
{
    public interface IDataBaseConnection
    {
        SQLiteConnection Open();

        void Close();
    }
}
