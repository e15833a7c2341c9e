/*
 * Android renderer for CustomNavigationPage that ignores the animated flag passed to each push and
 * pop and uses the page's own Animated property instead.
 */
using WelroTor;
using WelroTor.Droid;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomNavigationPage), typeof(CustomNavigationRenderer))]
namespace WelroTor.Droid
{
    public class CustomNavigationRenderer : NavigationRenderer
    {
        protected override Task<bool> OnPopViewAsync(Page page, bool animated)
        {
            // The cast relies on this renderer only serving CustomNavigationPage, the type the
            // ExportRenderer attribute registers it for.
            return base.OnPopViewAsync(page, (Element as CustomNavigationPage).Animated);
        }

        protected override Task<bool> OnPushAsync(Page page, bool animated)
        {
            return base.OnPushAsync(page, (Element as CustomNavigationPage).Animated);
        }
    }
}
