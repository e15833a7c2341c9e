/*
 * Upload payload for media a user proposes: the raw bytes, the type, the user and the hosted
 * event.
 */
using System;
using Newtonsoft.Json;

namespace WelroTor.Model
{
    public class ProposedMedia
    {
        public string Id { get; set; }
        [JsonProperty(PropertyName = "UserId")]
        public string UserId { get; set; }
        [JsonProperty(PropertyName = "Media")]
        public byte[] Media { get; set; }
        [JsonProperty(PropertyName = "Type")]
        public string Type { get; set; }
        [JsonProperty(PropertyName = "HostedEventId")]
        public string HostedEventId { get; set; }
        /// <summary>
        /// Id and FileName have no JsonProperty attribute, so Newtonsoft serializes them under
        /// their own property names.
        /// </summary>
        public string FileName { get; set; }
    }
}
