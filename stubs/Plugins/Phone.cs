// Stand-in for the phone itself: the state that the plugin and Android stand-ins read (network, the photo
// the gallery gives next, the camera, the data folder) and what a phone shows outside the app.
// The device console sets these values.
using System;
using System.IO;

namespace Stubs
{
    public static class Phone
    {
        // Kept in the data folder, as a phone keeps airplane mode from one start to the next.
        static string AirplaneMode => Path.Combine(DataFolder, "airplane-mode");
        public static bool IsConnected
        {
            get => !File.Exists(AirplaneMode);
            set { Directory.CreateDirectory(DataFolder); if (value) File.Delete(AirplaneMode); else File.WriteAllText(AirplaneMode, ""); }
        }
        public static string NextPhoto;
        public static event Action<string> Scanned;
        public static void Scan(string code) => Scanned?.Invoke(code);
        public static Action<string> Show = Console.WriteLine;
        public static string DataFolder = Environment.GetEnvironmentVariable("WELROTOR_DEVICE")
            ?? Path.Combine(Path.GetTempPath(), "welrotor-device");
    }
}
