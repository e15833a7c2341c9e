/*
 * Builds the main tabbed screen for a signed-in user: agenda, evaluations, messages, photos, files
 * and comments tabs, plus an admin menu tab for admins. The title and whether a QR toolbar button
 * appears come from application properties read in the constructor. On iOS each tab gets an icon.
 * On other platforms the tabs have no icons, and a connectivity check shows an alert when the
 * device is offline. The notification and event databases are static and created on first access,
 * so all instances share them.
 */
using WelroTor.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelroTor
{
	public class TabPage : TabbedPage
	{
		static NotificationsDatabase database;

		public static NotificationsDatabase Database
		{
			get
			{
				if (database == null)
				{
					database = new NotificationsDatabase();
				}
				return database;
			}
		}

		public static EventDatabase eventDatabase;

		public static EventDatabase EventDatabase
		{
			get
			{
				if (eventDatabase == null)
				{
					eventDatabase = new EventDatabase();
				}
				return eventDatabase;
			}
		}

		/// <summary>
		/// Declared async void so it can be passed straight to a Command as its action.
		/// </summary>
		public async void OnQRClicked()
		{
			await QRService.OnQRClicked(this);
		}

		public async void SuggestClicked()
		{
			await Navigation.PushAsync(new CommentsPage());
		}

		public TabPage(List<UserToken> usertoken)
		{
			var activity = new ActivityIndicator
			{
				IsRunning = true,
				IsVisible = true,
				Color = Color.Red

			};

			Title = Application.Current.Properties["HostedEventName"].ToString();
			// CanRegister may be missing or empty; the QR button is added only when its text
			// parses to true, such as "True".
			var regCheck = Application.Current.Properties["CanRegister"]?.ToString();
			if (!string.IsNullOrEmpty(regCheck))
			{
				if (bool.Parse(regCheck))
				{
					new[] { new ToolbarItem { Icon = "qrcode50.png", Command = new Command(OnQRClicked), Order = ToolbarItemOrder.Primary } }
										.ForEach(ToolbarItems.Add);
				}
			}

			if (Device.RuntimePlatform == Device.iOS)
			{
				// The agenda and evaluation tabs are built from the same first token and differ
				// only in their title and the flag passed.
				var agendaPage = new TodoListPage(usertoken[0], "Agenda", false)
				{
					Icon = "agenda.png"

				};
				var evaluationsPage = new TodoListPage(usertoken[0], "Evaluaciones", true)
				{
					Icon = "agenda.png"

				};
				var photo = new PhotoGalleryPage
				{

					Icon = "fotos.png"

				};
				var galeria = new FilesPage
				{
					Icon = "slides.png"
				};

				// The messages tab gets the shared static Database.
				var messages = new MessagePage(Database)
				{
					Icon = "mensajes.png"
				};
				var t4Page = new MessagePage(Database)
				{
					Icon = "mensajes.png"
				};

				Children.Add(agendaPage);
				Children.Add(evaluationsPage);
				Children.Add(messages);
				Children.Add(photo);
				Children.Add(galeria);
				Children.Add(new CommentsPage()
				{
					IconImageSource = "bubble50.png"
				});

				// The admin tab is added last, so it appears after the comments tab.
				if (usertoken[0].Admin)
				{
					var adminMenuPage = new AdminMenuPage
					{

						Icon = "agenda.png"

					};
					Children.Add(adminMenuPage);
				}
			}
			else
			{
				// This call is not awaited, so the constructor keeps adding tabs while any offline
				// alert is shown.
				CheckConnection();
				var agendaPage = new TodoListPage(usertoken[0], "Agenda", false);
				var evaluationsPage = new TodoListPage(usertoken[0], "Evaluaciones", true);
				var messages = new MessagePage(Database);
				var photo = new PhotoGalleryPage();
				var biblioteca = new FilesPage();

				Children.Add(agendaPage);
				Children.Add(evaluationsPage);
				Children.Add(messages);
				Children.Add(photo);
				Children.Add(biblioteca);
				Children.Add(new CommentsPage());
				if (usertoken[0].Admin)
				{
					AdminMenuPage adminp = new AdminMenuPage();
					Children.Add(adminp);
				}
			}

			BackgroundColor = Color.White;

			activity.IsVisible = false;
			activity.IsRunning = false;

		}

		public async void CheckConnection()
		{
			// Connectivity is checked once, at construction; a later loss of connection is not
			// reported by this method.
			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
			{
				await Application.Current.MainPage.DisplayAlert("Aviso", "Comprueba la conexión a Internet", "Ok");
			}
		}

	}
}
