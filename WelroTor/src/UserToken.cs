/*
 * Stores the signed-in user's session as read from JSON. Newtonsoft maps the lowercase keys id,
 * token, name, admin and role, plus the mixed-case key HostedEventId, onto these properties.
 */
namespace WelroTor
{
    using Newtonsoft.Json;

    public class UserToken
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "admin")]
        public bool Admin { get; set; }

        [JsonProperty(PropertyName = "role")]
        public string Role { get; set; }

        [JsonProperty(PropertyName = "HostedEventId")]
        public string HostedEventId { get; set; }
    }
}
