// Stand-in for the BarcodeScanner.XF package (namespace GoogleVisionBarCodeScanner): a camera view that
// reports the code shown to the phone's camera (Stubs.Phone.Scan) while it is on screen.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GoogleVisionBarCodeScanner
{
    [Flags]
    public enum BarcodeFormats { QRCode = 1 }

    public class BarcodeResult
    {
        public string DisplayValue { get; set; }
    }

    public class OnDetectedEventArg : EventArgs
    {
        public List<BarcodeResult> BarcodeResults { get; set; }
    }

    public static class Methods
    {
        public static BarcodeFormats SupportedFormats { get; private set; } = BarcodeFormats.QRCode;
        public static bool FlashlightOn { get; private set; }

        public static Task<bool> AskForRequiredPermission() => Task.FromResult(true);
        public static void SetSupportBarcodeFormat(BarcodeFormats formats) => SupportedFormats = formats;
        public static void ToggleFlashlight() => FlashlightOn = !FlashlightOn;
    }

    public class CameraView : View
    {
        public event EventHandler<OnDetectedEventArg> OnDetected;
        bool shown;

        public CameraView() { Stubs.Phone.Scanned += Detect; }

        // Codes reach the view only while its page is attached to the app; once removed it stops listening.
        void Detect(string code)
        {
            Element root = this;
            while (root.Parent != null)
                root = root.Parent;
            if (root != Application.Current)
            {
                if (shown)
                    Stubs.Phone.Scanned -= Detect;
                return;
            }
            shown = true;
            OnDetected?.Invoke(this, new OnDetectedEventArg { BarcodeResults = new List<BarcodeResult> { new BarcodeResult { DisplayValue = code } } });
        }
    }
}
