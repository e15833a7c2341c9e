using System;

namespace WelroTor
{
    /// <summary>
    /// Settings of the backend and of the push service; WELROTOR_PARSE_URL and WELROTOR_UA_URL point
    /// them at another machine.
    /// </summary>
    public static class Constants
    {
        public static string ApplicationURL = Environment.GetEnvironmentVariable("WELROTOR_PARSE_URL") ?? "http://127.0.0.1:1337/parse/";
        public static string ApplicationId = "WelroTor";
        public static string RestKey = "WelroTorRestKey";
        public static string UrbanApi = Environment.GetEnvironmentVariable("WELROTOR_UA_URL") ?? "http://127.0.0.1:1338/";
        public static string UAKey = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("WelroTorApp:WelroTorMasterSecret"));
        public const string startDateConfigKey = "StartDate";
        public const string ratingsConfigKey = "RatingsLimit";
        public const string LastLogin = "LastLoginId";
    }
}
