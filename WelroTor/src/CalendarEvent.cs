namespace WelroTor
{
    /// <summary>
    /// Local row of CalendarDB: an agenda item added to the device calendar.
    /// </summary>
    public class CalendarEvent
    {
        public string ItemId { get; set; }
    }
}
