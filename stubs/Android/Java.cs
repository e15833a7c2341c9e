// Stand-in for Java's java.util.Calendar/TimeZone and java.io.File as Xamarin.Android binds them
// (Java.Util, Java.IO).
using System;
using System.IO;

namespace Java.Util
{
    public enum CalendarField { Year = 1, Month = 2, DayOfMonth = 5, HourOfDay = 11, Minute = 12 }

    public class TimeZone
    {
        internal TimeZoneInfo Info = TimeZoneInfo.Local;
        public static TimeZone Default => new TimeZone();
    }

    public class Calendar
    {
        readonly TimeZoneInfo zone;
        readonly int[] fields = new int[13];
        readonly TimeSpan rest;

        Calendar(TimeZone zone)
        {
            this.zone = zone.Info;
            var now = TimeZoneInfo.ConvertTime(DateTime.UtcNow, this.zone);
            fields[1] = now.Year; fields[2] = now.Month - 1; fields[5] = now.Day;
            fields[11] = now.Hour; fields[12] = now.Minute;
            rest = TimeSpan.FromTicks(now.Ticks % TimeSpan.TicksPerMinute);
        }

        public static Calendar GetInstance(TimeZone zone) => new Calendar(zone);

        public void Set(CalendarField field, int value) => fields[(int)field] = value;

        // Lenient like Java: out-of-range fields roll over into the next ones.
        public long TimeInMillis
        {
            get
            {
                var local = new DateTime(fields[1], 1, 1).AddMonths(fields[2]).AddDays(fields[5] - 1)
                    .AddHours(fields[11]).AddMinutes(fields[12]) + rest;
                return new DateTimeOffset(local, zone.GetUtcOffset(local)).ToUnixTimeMilliseconds();
            }
        }
    }
}

namespace Java.IO
{
    public class File
    {
        readonly string path;
        /// <summary>
        /// The path is made absolute at once, so an empty path throws here, whereas Java's File
        /// accepts one.
        /// </summary>
        public File(string path) { this.path = Path.GetFullPath(path); }
        public File(File parent, string child) : this(Path.Combine(parent.path, child)) { }
        public string AbsolutePath => path;
        public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);
        public bool Mkdirs() => !Exists() && Directory.CreateDirectory(path).Exists;
    }
}
