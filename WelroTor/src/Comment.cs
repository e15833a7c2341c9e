namespace WelroTor
{
    /// <summary>
    /// A comment: on an agenda item for its speaker (EventId), or about the app or other matters
    /// (Subject "Aplicación" or "Otro").
    /// </summary>
    public class Comment
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public string Subject { get; set; }
        public bool ForExponent { get; set; }
        public string EventId { get; set; }
        public string Content { get; set; }
        public string HostedEventId { get; set; }
    }
}
