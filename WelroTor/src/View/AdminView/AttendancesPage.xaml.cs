/*
 * Admin page that keeps the attendance view model recounting only while the page is on screen,
 * starting on appear and stopping on disappear.
 */
using WelroTor.ViewModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelroTor.View.AdminView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendancesPage : ContentPage
    {
        public AttendancesPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must already be an AttendanceViewModel here, or the cast throws; the
        /// recount restarts on every appearance.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((AttendanceViewModel)BindingContext).StartRecount();
        }

        /// <summary>
        /// Pairs with OnAppearing so the recount never keeps running after the page is hidden.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((AttendanceViewModel)BindingContext).StopRecount();
        }
    }
}
