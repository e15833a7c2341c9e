using System.Collections.Generic;

namespace WelroTor
{
    /// <summary>
    /// The messages kept on the device.
    /// </summary>
    public class NotificationsDatabase
    {
        public List<Message> GetNotifications()
        {
            return EventDatabase.Get<Message>();
        }
    }
}
