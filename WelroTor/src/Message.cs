using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace WelroTor
{
    /// <summary>
    /// A message sent to topics: "general", a user's token or a role.
    /// </summary>
    public class Message
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        [Ignore]
        public List<string> Topics { get; set; }
        public string HostedEventId { get; set; }
        [JsonProperty(PropertyName = "createdAt")]
        public DateTime CreatedOn { get; set; }
    }
}
