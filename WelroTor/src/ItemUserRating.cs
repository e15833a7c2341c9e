using SQLite;

namespace WelroTor
{
    /// <summary>
    /// A user's rating of an agenda item; Rate -1 means the user declined to rate.
    /// </summary>
    public class ItemUserRating
    {
        [PrimaryKey]
        public string ID { get; set; }
        public string ItemId { get; set; }
        public string UserID { get; set; }
        public string ItemName { get; set; }
        public string UserName { get; set; }
        public int Rate { get; set; }
        public bool Rated { get; set; }
    }
}
