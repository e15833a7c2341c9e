/*
 * Notification contract for registering a user and for registering or unregistering tags.
 */
namespace WelroTor
{
    public interface INotificationService
    {
        void RegisterUser(string user);
        void RegisterTag(string tag);
        void UnregisterTag(string tag);
    }
}
