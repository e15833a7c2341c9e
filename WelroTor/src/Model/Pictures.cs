
/*
 * Parse-mapped photo record that holds only a URL from the Photo field.
 */
namespace WelroTor.Model
{
    [ParseClass(Name = "Photos")]
    public class Pictures
    {
        [ParseProperty(Name = "Photo")]
        public string Url { get; set; }

    }

}
