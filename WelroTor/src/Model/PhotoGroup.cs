/*
 * SQLite row for a photo group, keyed by Id, with a title, a preview and a hosted event id.
 */
using SQLite;
using Xamarin.Forms;

namespace WelroTor.Model
{
    public class PhotoGroup
    { 
        [PrimaryKey]
        public string Id { get; set; }
        public string Title { get; set; }
        public string Preview { get; set; }
        public string HostedEventId { get; set; }
    }
}
