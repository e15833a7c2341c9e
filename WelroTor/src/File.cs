namespace WelroTor
{
    /// <summary>
    /// A material of the hosted event; FileUrl is the address of its document.
    /// </summary>
    public class File
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string FileUrl { get; set; }
        public string HostedEventId { get; set; }
    }
}
