/*
 * The app class. It holds a static backend manager built on ParseStorage and a static calendar
 * that the platform project assigns, then opens LandingPage inside a CustomNavigationPage. The
 * nested EventDatabase is the static offline store. It opens its SQLite connection from
 * DependencyService on first use and creates the tables then. Pages reach both the backend and the
 * store through static members, so nothing needs to be passed between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace WelroTor
{
    /// <summary>
    /// The app: its backend, the device calendar given by the platform, and the landing page.
    /// </summary>
    public class WelroTor : Application
    {
        /// <summary>
        /// Created on the first use of the class and shared by all pages; ParseStorage reads its
        /// backend address from Constants.
        /// </summary>
        public static TodoItemManager TodoManager { get; } = new TodoItemManager(new ParseStorage());
        /// <summary>
        /// Null until the platform sets it; MainActivity does so before the app is constructed.
        /// </summary>
        public static ICalendarDroid TodoCalendar { get; set; }

        public WelroTor()
        {
            MainPage = new CustomNavigationPage(new LandingPage());
        }

        /// <summary>
        /// The local SQLite copy of events, locations, attendance, ratings and messages, for offline use.
        /// </summary>
        public class EventDatabase
        {
            static SQLiteConnection connection;

            static SQLiteConnection Connection
            {
                get
                {
                    // The first call takes the connection from the platform's ISQLite, which is
                    // SQLite_Android on Android. CreateTables only adds missing tables, so an
                    // existing database keeps its rows.
                    if (connection == null)
                    {
                        connection = DependencyService.Get<ISQLite>().GetConnection();
                        connection.CreateTables<Event, EventLocation, Attendance, ItemUserRating, Message>();
                    }
                    return connection;
                }
            }

            public static void Save<T>(T item)
            {
                // Replaces any row with the same primary key, so saving a record twice keeps one
                // row.
                Connection.InsertOrReplace(item, typeof(T));
            }

            public static T GetFirst<T>(Func<T, bool> predicate) where T : new()
            {
                // The predicate runs in memory after the whole table is read, not as SQL.
                return Connection.Table<T>().AsEnumerable().FirstOrDefault(predicate);
            }

            public static List<T> Get<T>(Func<T, bool> predicate = null) where T : new()
            {
                // A null predicate returns every row.
                return Connection.Table<T>().AsEnumerable().Where(predicate ?? (item => true)).ToList();
            }

            public static void DeleteAll<T>()
            {
                Connection.DeleteAll<T>();
            }

            public static List<Event> GetEventsList()
            {
                return Get<Event>();
            }
        }
    }

    public class CustomNavigationPage : NavigationPage
    {
        public bool Animated { get; set; } = true;

        public CustomNavigationPage(Page root) : base(root)
        {
        }
    }
}
