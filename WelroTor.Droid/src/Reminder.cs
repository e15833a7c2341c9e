/*
 * Writes events into the Android calendar provider and checks whether an event still exists there.
 * CreateCalendar inserts an event row into the calendar whose ID comes from MainActivity. It then
 * takes the new event's ID from the returned URI and attaches a 10-minute alert reminder to it.
 * isOncalendar queries the events table by ID and accepts only rows not flagged as deleted.
 * GetDateTimeMS turns the event's date parts into epoch milliseconds.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Java.Util;
using Android.Content;
using Android.Provider;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using static Android.Provider.CalendarContract;
using TimeZone = Java.Util.TimeZone;
using WelroTor;
using WelroTor.Droid;
using Android.Net;
using XPermissions = Plugin.Permissions.CrossPermissions;
using XAbstraction = Plugin.Permissions.Abstractions;
using Plugin.Permissions.Abstractions;

namespace WelroTor.Droid
{
    public class Reminder : ICalendarDroid
    {
        /// <summary>
        /// calId is read from MainActivity when an instance is constructed, so this shared instance
        /// keeps the value present at that moment.
        /// </summary>
        private static Reminder todoServiceInstance = new Reminder();

        //Local ID for the Calendar
        int calId = MainActivity._calId;

        public static Reminder Default => todoServiceInstance;

        async Task<bool> ICalendarDroid.CreateCalendar(Event evento)
        {
            ContentValues eventvalue = new ContentValues();
            eventvalue.Put("calendar_id", calId);
            eventvalue.Put("title", evento.Name);
            eventvalue.Put("description", evento.Notes);
            eventvalue.Put("dtstart", GetDateTimeMS(evento.Date.Year,evento.Date.Month,evento.Date.Day,evento.Date.Hour,evento.Date.Minute));
            eventvalue.Put("dtend", GetDateTimeMS(evento.EndDate.Year, evento.EndDate.Month, evento.EndDate.Day, evento.EndDate.Hour, evento.EndDate.Minute));
            // Both time zone fields get the .NET standard zone name, while dtstart and dtend are
            // computed in the Java default zone.
            eventvalue.Put("eventTimezone", System.TimeZone.CurrentTimeZone.StandardName);
            eventvalue.Put("eventEndTimezone", System.TimeZone.CurrentTimeZone.StandardName);
            // hasAlarm marks the event as carrying reminders, matching the reminder row added
            // below.
            eventvalue.Put("hasAlarm", 1);

            Android.Net.Uri eventUri = null;

            try
            {
                eventUri = Forms.Context.ContentResolver.Insert(Events.ContentUri, eventvalue);
            }
            catch(System.Exception e)
            {
                Console.WriteLine("Could not set calendar event: {0}", e.Message);
                return false;
            }

            // A provider that refuses the row gives no URI, and so no event to remind of.
            if (eventUri == null)
                return false;
            // The provider returns the new row's URI with its ID as the last segment, so a URI
            // ending in /events/42 yields 42.
            long eventId = long.Parse(eventUri.LastPathSegment);
            ContentValues reminders = new ContentValues();
            reminders.Put("event_id", eventId);
            reminders.Put("method", (int)RemindersMethod.Alert);
            reminders.Put("minutes", 10 ); //Alert 10 minutes before the event
            
            try
            {
                // A failed reminder insert is only logged; the event stays in the calendar and the
                // method still returns true.
                Forms.Context.ContentResolver.Insert(Reminders.ContentUri, reminders);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Could not set alarm: {0}", e.Message);
            }

            return true;
        }

        public bool isOncalendar(string eventid)
        {
            // Null or empty IDs return false without querying the provider.
            if (eventid != null && eventid != "")
            {
                string[] mCalendarColumns = new string[] {
            CalendarContract.Events.InterfaceConsts.Id,
            CalendarContract.Events.InterfaceConsts.Deleted };

                Android.Database.ICursor cursor = Xamarin.Forms.Forms.Context.ApplicationContext.ApplicationContext.ContentResolver.Query(
                                                                 Android.Provider.CalendarContract.Events.ContentUri, mCalendarColumns,
                                                                 string.Format("_id={0}", eventid), null, null);
                // The selection already filters on _id, so at most one row comes back; with none,
                // Count is 0, the loop is skipped and false is returned.
                cursor.MoveToFirst();
                var entries = cursor.Count;
                string[] CalNames = new string[entries];
                int[] CalIds = new int[entries];
                int[] deleted = new int[entries];

                for (int i = 0; i < CalNames.Length; i++)
                {
                    CalIds[i] = cursor.GetInt(0);
                    deleted[i] = cursor.GetInt(1);

                    // The cursor is closed before returning on a live match too.
                    if (CalIds[i].ToString() == eventid && deleted[i] == 0) { cursor.Close(); return true; }
                    cursor.MoveToNext();
                }

                cursor.Close();
                return false;
            }
            else { return false; }
        }

        private long GetDateTimeMS(int yr, int month, int day, int hr, int min)
        {
            // The calendar starts at the current instant, so seconds and milliseconds keep their
            // current values; only day, hour, minute, month and year are replaced.
            Calendar c = Calendar.GetInstance(TimeZone.Default);

            c.Set(CalendarField.DayOfMonth, day);
            c.Set(CalendarField.HourOfDay, hr);
            c.Set(CalendarField.Minute, min);
            // Java calendar months are zero-based, so month 3 (March) is stored as 2.
            c.Set(CalendarField.Month, month - 1);
            c.Set(CalendarField.Year, yr);

            return c.TimeInMillis;
        }
    }
}
