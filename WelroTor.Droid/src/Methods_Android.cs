/*
 * Android IMethods registered with the DependencyService; closing the application kills the app's
 * own process.
 */
using Android.OS;
using WelroTor;
using WelroTor.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(Methods_Android))]
namespace WelroTor.Droid
{
    public class Methods_Android : IMethods
    {
        #region IMethods

        public void CloseApplication()
        {
            Process.KillProcess(Process.MyPid());
        }

        #endregion
    }
}
