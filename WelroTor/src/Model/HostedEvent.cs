/*
 * JSON model of a hosted event; each property maps to a backend key through JsonProperty.
 */
using System;
using Newtonsoft.Json;

namespace WelroTor.Model
{
    public class HostedEvent
    {
        /// <summary>
        /// Id is read from and written to the objectId key, not to "Id".
        /// </summary>
        [JsonProperty(PropertyName = "objectId")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "date")]
        public DateTime Date { get; set; }

        /// <summary>
        /// This key is all lowercase, canregister, and must match the backend spelling exactly.
        /// </summary>
        [JsonProperty(PropertyName = "canregister")]
        public Boolean CanRegister { get; set; }

        [JsonProperty(PropertyName = "canShareMedia")]
        public Boolean CanShareMedia { get; set; }
        [JsonProperty(PropertyName = "canUploadMedia")]
        public Boolean CanUploadMedia { get; set; }

        [JsonProperty(PropertyName = "logoUrl")]
        public string LogoUrl { get; set; }
    }
}
