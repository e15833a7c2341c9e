/*
 * Registers with DependencyService an ISQLite that opens WelroTor.db3 in the app's Android
 * database folder, giving the shared code a platform path.
 */
using SQLite;
using WelroTor.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(SQLite_Android))]
namespace WelroTor.Droid
{
    public class SQLite_Android : ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            return new SQLiteConnection(Android.App.Application.Context.GetDatabasePath("WelroTor.db3").AbsolutePath);
        }
    }
}
