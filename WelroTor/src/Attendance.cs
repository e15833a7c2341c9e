using System;
using SQLite;

namespace WelroTor
{
    /// <summary>
    /// A user's attendance to an agenda item (TodoItemId), registered by a QR scan or by an admin.
    /// </summary>
    public class Attendance
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string TodoItemId { get; set; }
        public string UserId { get; set; }
        public DateTime AttendanceDate { get; set; }
        public string HostedEventId { get; set; }
    }
}
