/*
 * Android INotificationService registered with the DependencyService; all three methods have empty
 * bodies, so registering or unregistering a tag or user does nothing here.
 */
using WelroTor;
using WelroTor.Droid;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;

[assembly: Dependency(typeof(NotificationService_Android))]
namespace WelroTor.Droid
{
    public class NotificationService_Android : INotificationService
    {
        #region INotificationService

        public void RegisterTag(string tag)
        {
        }

        public void RegisterUser(string user)
        {
        }

        public void UnregisterTag(string tag)
        {
        }

        #endregion
    }
}
