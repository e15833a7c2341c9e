/*
 * Plain record holding an id, a token, a device type and a last login time.
 */
using System;

namespace WelroTor.Model
{
    public class LoginTrack
    {
        public string Id { get; set; }
        public string Token { get; set; }
        public string DeviceType { get; set; }
        public DateTime LastLogin { get; set; }
    }
}
