/*
 * Sends a push alert to one named user on android and ios through a push service's REST API.
 * Instance lazily creates one shared client with authorization and accept headers.
 * SendNotification builds a NotificationObject, serializes it to JSON and posts it to api/push. It
 * returns true only for a success status.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text;

namespace WelroTor
{
    public class UANotification
    {
        public class NotificationObject
        {
            [JsonProperty("audience")]
            public Audience audience { get; set; }

            [JsonProperty("notification")]
            public Notification notification { get; set; }

            /// <summary>
            /// Has no JsonProperty attribute, so it is serialized under its own name, device_types.
            /// </summary>
            public string[] device_types { get; set; }
        }

        public class Audience
        {
            public string named_user { get; set; }
        }

        public class Notification
        {
            public string alert { get; set; }
        }

        HttpClient client;

        static UANotification instance;

        public UANotification()
        {
            client = new HttpClient();
            // The Content-Type actually sent comes from the StringContent built in
            // SendNotification.
            client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "Basic " + Constants.UAKey);
            client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
            client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/vnd.urbanairship+json;version=3;");
        }

        public static UANotification Instance
        {
            get
            {
                // Created on first access and reused, so all callers share one HttpClient and its
                // default headers.
                if (instance == null)
                {
                    instance = new UANotification();
                }
                return instance;
            }
        }

        public async Task<bool> SendNotification(string user, string message)
        {
            // UrbanApi is joined directly to "api/push", so it must end with a slash for the path
            // to be correct.
            Uri uri = new Uri($"{Constants.UrbanApi}api/push");
            NotificationObject obj = new NotificationObject
            {
                audience = new Audience
                {
                    named_user = user
                },
                notification = new Notification
                {
                    alert = message
                },
                device_types = new string[]
                {
                    "android",
                    "ios"
                }
            };

            var jsonContent = JsonConvert.SerializeObject(obj);

            StringContent content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

            // Any exception from the post is swallowed and reported as false, the same as a
            // non-success status.
            try
            {
                var response = await client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
            }
            catch (Exception)
            {

            }
            return false;
        }
    }
}
