using System;
using SQLite;

namespace WelroTor
{
    /// <summary>
    /// An agenda item of the hosted event, from the "Event" Parse class; kept locally for offline use.
    /// </summary>
    public class Event
    {
        [PrimaryKey]
        public string ID { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public DateTime Date { get; set; }
        public DateTime EndDate { get; set; }
        public bool Done { get; set; }
        public bool EnableStars { get; set; }
        public string Spc { get; set; }
        public string Location { get; set; }
        public string QRCode { get; set; }
        public bool IsEvent { get; set; }
        public bool HasExpositor { get; set; }
        public bool IsOptional { get; set; }
        public string HostedEventId { get; set; }
    }
}
