using SQLite;

namespace WelroTor
{
    /// <summary>
    /// Where an agenda item takes place; Event.Location holds its ID.
    /// </summary>
    public class EventLocation
    {
        [PrimaryKey]
        public string ID { get; set; }
        public string Name { get; set; }
    }
}
