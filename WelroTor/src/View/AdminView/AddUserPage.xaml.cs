/*
 * Popup page whose binding context is a UserInvatationViewModel built from the given token and
 * event id, and which closes when its background is tapped.
 */
using WelroTor.Insfratructure;
using WelroTor.Utils;
using WelroTor.ViewModel;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelroTor.View.AdminView
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddUserPage : Rg.Plugins.Popup.Pages.PopupPage
    {

		public AddUserPage (UserToken userToken, string eventId)
		{
			BindingContext = new UserInvatationViewModel(userToken, eventId);
			InitializeComponent ();
		}

		private async void PopupPage_BackgroundClicked(object sender, EventArgs e)
		{
			// Pops the topmost popup from the popup navigation stack.
			await PopupNavigation.Instance.PopAsync();
		}
	}
}
