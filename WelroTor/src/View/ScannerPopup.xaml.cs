/*
 * Shows a QR-code scanner popup bound to a ScanerViewModel; on detection it closes every open
 * popup, then hands the first result's display value to QRService.ScanResult.
 */
using WelroTor.Services;
using WelroTor.ViewModel;
using GoogleVisionBarCodeScanner;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace WelroTor.View
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScannerPopup : PopupPage
	{
		public ScannerPopup ()
		{
			InitializeComponent ();
            Methods.SetSupportBarcodeFormat(BarcodeFormats.QRCode);
            On<iOS>().SetUseSafeArea(true);
            this.BindingContext = new ScanerViewModel();
		}

        public async void CameraView_OnDetected(
            object sender,
            OnDetectedEventArg e)
        {
            await PopupNavigation.Instance.PopAllAsync();
            // First() picks one code when several are seen in a frame, and throws if the list is
            // empty.
            QRService.ScanResult(e.BarcodeResults.First().DisplayValue);
        }
    }
}
