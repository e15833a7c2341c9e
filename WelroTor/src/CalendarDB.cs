/*
 * Tracks which item ids were added to the calendar in a local SQLite table, through one lazily
 * created shared instance whose constructor fetches the platform connection and creates the table.
 */
using System;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace WelroTor
{
	public class CalendarDB
	{
		private static CalendarDB instance;

		public static CalendarDB Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new CalendarDB();
				}
				return instance;
			}
		}

		private SQLiteConnection connection;

		public CalendarDB()
		{
			connection = DependencyService.Get<ISQLite>().GetConnection();
			// With no connection both methods below just return false.
			if (connection != null)
			{
				connection.CreateTable<CalendarEvent>();
			}
		}

		public bool EventExists(string itemId)
		{	
			if (connection != null && connection.Table<CalendarEvent>().Count(element => element.ItemId == itemId) > 0)
			{
				return true;
			}
			return false;
		}

		public bool AddEventToCalendar(string itemId)
		{
			if (connection != null)
			{
				int returnedValue = connection.Insert(new CalendarEvent() { ItemId = itemId });
				// Insert returns the number of rows added, so zero means nothing was stored.
				if (returnedValue > 0)
					return true;
			}
			return false;
		}

	}
}
