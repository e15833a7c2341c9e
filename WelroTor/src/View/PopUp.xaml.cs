/*
 * Shows one Media item in a popup page, with a PopupGalleryViewModel built from that media as the
 * binding context.
 */
using WelroTor.Model;
using WelroTor.ViewModel;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelroTor.View
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUp : PopupPage
	{
        private PopupGalleryViewModel model;

		public PopUp (Media media)
		{
			InitializeComponent ();
            model = new PopupGalleryViewModel(media);
            this.BindingContext = model;
        }
	}
}
