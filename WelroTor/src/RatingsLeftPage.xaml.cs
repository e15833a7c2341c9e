using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelroTor
{
	
	public partial class RatingsLeftPage : ContentPage
	{
		private ObservableCollection<UserToken> users = null;

		public ObservableCollection<UserToken> Users
		{
			get {
				return users;
			}
			set {
				users = value;
			}
		}

		public Event Evaluation { get; set; }
		public string SearchText { get; set; }
		public ICommand SearchCommand
		{
			get
			{
				return new Command(async () =>
				{
					IsBusy = true;
					await ReloadData();
					IsBusy = false;
				});
			}
		}

		public RatingsLeftPage(Event evaluation)
		{
			Evaluation = evaluation;
			users = new ObservableCollection<UserToken>();
			BindingContext = this;
			InitializeComponent();
			// The page stays busy until OnAppearing finishes the first reload.
			IsBusy = true;
		}

		async void Handle_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem != null)
			{
				if (await DisplayAlert("Enviar mensaje","¿Desea enviar una notificación?", "Aceptar", "Cancelar"))
				{
					UserToken userTok = (e.SelectedItem as UserToken);
					await UANotification.Instance.SendNotification(userTok.Token, "Favor llenar las encuestas faltantes. Su opinion es muy importante para nosotros. Gracias");
				}
			}
			(sender as ListView).SelectedItem = null;
		}

		protected async override void OnAppearing()
		{
			base.OnAppearing();
			await ReloadData();
			IsBusy = false;
		}

		void Handle_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
		{
			// Matching ignores case, so "an" matches both "Ana" and "Juan"; a null text becomes
			// "", which matches every name.
			nameList.ItemsSource = Users.Where(u => u.Name.ToLower().Contains((e.NewTextValue ?? "").ToLower())).ToList();
		}


		private async Task ReloadData()
		{
			List<UserToken> leftUsers = null;
			try 
			{
				leftUsers = await TodoManager.GetUsersLeftForRating(Evaluation.ID);
			}
			catch (Exception)
			{
			}
			// If the fetch fails or returns null, the list already shown is kept as it is.
			if (leftUsers != null)
			{
				Users.Clear();

				foreach (var u in leftUsers.OrderBy(o => o.Name))
				{
					// Empty names get a placeholder so the row still shows text.
					u.Name = (u.Name == "") ? "Nombre" : u.Name;
					Users.Add(u);
				}

				// Setting ItemsSource back to the full collection also drops any filter applied
				// while typing.
				Device.BeginInvokeOnMainThread(()=> {
					nameList.ItemsSource = Users;
				});
			}
		}
	}
}
