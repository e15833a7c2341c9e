/*
 * Android launcher activity that starts Xamarin.Forms, gives the shared app class Reminder.Default
 * as its device calendar, and then builds and loads the WelroTor app.
 */
using Android.App;
using Android.OS;
using Xamarin.Forms;

namespace WelroTor.Droid
{
    [Activity(Label = "WelroTor", MainLauncher = true)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        // The device calendar that Reminder adds events to.
        public static int _calId = 1;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Forms.Init(this, bundle);
            // The calendar is assigned before the app is constructed and loaded.
            WelroTor.TodoCalendar = Reminder.Default;
            LoadApplication(new WelroTor());
        }
    }
}
