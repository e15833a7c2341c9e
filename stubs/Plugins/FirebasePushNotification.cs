// Stand-in for the Plugin.FirebasePushNotification package: topic subscription; the phone keeps the topics.
using System.Collections.Generic;
using System.Linq;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationManager
    {
        readonly List<string> topics = new List<string>();
        public IReadOnlyList<string> SubscribedTopics => topics;

        public void Subscribe(string[] names)
        {
            // Firebase takes no empty topic name.
            topics.AddRange(names.Where(t => !string.IsNullOrEmpty(t) && !topics.Contains(t)).Distinct());
            Stubs.Phone.Show("Push topics: " + string.Join(", ", topics));
        }
    }

    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; } = new FirebasePushNotificationManager();
    }
}
