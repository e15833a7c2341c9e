/*
 * Greets the first user in the list by name and opens either the event list or the messages page
 * from its menu items. The notifications database is created on first access and kept in a static
 * field, so every StartPage shares it.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelroTor
{
	public partial class StartPage : ContentPage
	{
		static NotificationsDatabase database;
		public static NotificationsDatabase Database {
			get {
				if (database == null) {
					database = new NotificationsDatabase ();
				}
				return database;
			}
		}
		public StartPage(List<UserToken> usertoken)
		{
			InitializeComponent();
			// The list needs at least one entry; only the first is read.
			WelcomeText.Text = "Bienvenido " + usertoken[0].Name.ToString() + "!";
		}

		void OnEventsItemClicked(object sender, EventArgs e)
		{
			TodoListPage todoListPage = new TodoListPage();
			Navigation.PushAsync(todoListPage, false);
		}

		void OnMessagesItemClicked(object sender, EventArgs e)
		{
			MessagePage messagePage = new MessagePage(Database);
			Navigation.PushAsync(messagePage, false);
		}

		void OnRatingItemClicked(object sender, EventArgs e)
		{
		}
	}
}
