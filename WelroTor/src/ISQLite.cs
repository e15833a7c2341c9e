/*
 * Platform contract that hands out a SQLite connection for local storage.
 */
using SQLite;

namespace WelroTor
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
