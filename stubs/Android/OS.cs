// Stand-in for Android's android.os (Environment, Process, Bundle) and android.net (ConnectivityManager,
// NetworkInfo) as Xamarin.Android binds them: storage in the device's data folder, the device's network flag.
namespace Android.OS
{
    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(System.IO.Path.Combine(Stubs.Phone.DataFolder, "sdcard", type));
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;
        public static void KillProcess(int pid) => System.Diagnostics.Process.GetProcessById(pid).Kill();
    }

    public class Bundle { }
}

namespace Android.Net
{
    public class ConnectivityManager
    {
        public NetworkInfo ActiveNetworkInfo => Stubs.Phone.IsConnected ? new NetworkInfo() : null;
    }

    public class NetworkInfo
    {
        public bool IsConnectedOrConnecting => true;
    }
}
