// Stand-in for Android's calendar provider (android.content.ContentResolver, android.provider.CalendarContract,
// android.database.Cursor): the device calendar, kept in calendar.json in the device's data folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Row = System.Collections.Generic.Dictionary<string, object>;

namespace Android.Provider
{
    public enum RemindersMethod { Default = 0, Alert = 1 }

    public static class CalendarContract
    {
        const string Root = "content://com.android.calendar/";

        public static class Events
        {
            public static readonly Android.Net.Uri ContentUri = new Android.Net.Uri(Root + "events");
            public static class InterfaceConsts { public const string Id = "_id", Deleted = "deleted"; }
        }

        public static class Reminders
        {
            public static readonly Android.Net.Uri ContentUri = new Android.Net.Uri(Root + "reminders");
        }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        int Count { get; }
        bool MoveToFirst();
        bool MoveToNext();
        int GetInt(int column);
        void Close();
    }

    class Cursor : ICursor
    {
        readonly List<object[]> rows;
        int position = -1;
        public Cursor(List<object[]> rows) { this.rows = rows; }
        public int Count => rows.Count;
        public bool MoveToFirst() => (position = 0) < Count;
        public bool MoveToNext() => ++position < Count;
        public int GetInt(int column) => System.Convert.ToInt32(rows[position][column] ?? 0);
        /// <summary>
        /// Close does nothing in this stub, while on Android it releases the cursor and its data.
        /// </summary>
        public void Close() { }
    }
}

namespace Android.Content
{
    public class ContentResolver
    {
        internal static readonly ContentResolver Device = new ContentResolver();
        static string FilePath => Path.Combine(Stubs.Phone.DataFolder, "calendar.json");

        Dictionary<string, List<Row>> Load() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, List<Row>>>(File.ReadAllText(FilePath))
            : new Dictionary<string, List<Row>>();

        void Save(Dictionary<string, List<Row>> tables)
        {
            Directory.CreateDirectory(Stubs.Phone.DataFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(tables, Formatting.Indented));
        }

        static List<Row> Table(Dictionary<string, List<Row>> tables, Android.Net.Uri uri)
        {
            var name = uri.LastPathSegment;
            if (!tables.ContainsKey(name)) tables[name] = new List<Row>();
            return tables[name];
        }

        // Rows matching a selection of the form "column=value" (all rows when null).
        static IEnumerable<Row> Select(List<Row> table, string selection)
        {
            // Only a plain "column=value" text is matched here, compared as strings. Android's
            // provider takes any SQL where clause, with ? placeholders filled from selectionArgs.
            var parts = selection?.Split('=');
            return table.Where(r => parts == null || (r.TryGetValue(parts[0].Trim(), out var v) && v?.ToString() == parts[1].Trim()));
        }

        public Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values)
        {
            lock (Device)
            {
                var tables = Load();
                var table = Table(tables, uri);
                long id = table.Count == 0 ? 1 : table.Max(r => System.Convert.ToInt64(r["_id"])) + 1;
                var row = new Row(values.Values) { ["_id"] = id, ["deleted"] = 0 };
                table.Add(row);
                Save(tables);
                if (uri.LastPathSegment == "events")
                    Stubs.Phone.Show($"Calendario: evento añadido: {row.GetValueOrDefault("title")} " +
                        System.DateTimeOffset.FromUnixTimeMilliseconds(System.Convert.ToInt64(row.GetValueOrDefault("dtstart", 0L))).LocalDateTime.ToString("g"));
                return new Android.Net.Uri(uri + "/" + id);
            }
        }

        /// <summary>
        /// selectionArgs and sortOrder are ignored in this stub, so rows come in insertion order,
        /// while Android applies both.
        /// </summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            lock (Device)
                return new Android.Database.Cursor(Select(Table(Load(), uri), selection)
                    .Select(r => projection.Select(c => r.GetValueOrDefault(c)).ToArray()).ToList());
        }

        // As for an app that is not a sync adapter, deleting an event only marks it deleted.
        public int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs)
        {
            // selectionArgs is ignored here as well.
            lock (Device)
            {
                var tables = Load();
                var rows = Select(Table(tables, uri), selection).ToList();
                rows.ForEach(r => r["deleted"] = 1);
                Save(tables);
                return rows.Count;
            }
        }
    }
}
