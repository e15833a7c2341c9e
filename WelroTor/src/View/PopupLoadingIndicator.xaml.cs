/*
 * Builds a content page whose markup binds to a PopupLoadIndicatorViewModel, which receives the
 * given media file and type string unchanged.
 */
using WelroTor.View;
using WelroTor.ViewModel;
using GoogleVisionBarCodeScanner;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace WelroTor.View
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupLoadingIndicator : ContentPage
	{
		public PopupLoadingIndicator (MediaFile file, string type)
		{
			InitializeComponent ();

			// Set after InitializeComponent, so the markup's bindings resolve against this view
			// model.
			this.BindingContext = new PopupLoadIndicatorViewModel(file, type);
		}
	}
}
