/*
 * Declares a compiled-XAML popup page whose constructor does no work of its own.
 */
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelroTor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PicturePopupPage : PopupPage
    {
        public PicturePopupPage()
        {
        }
    }
}
