/*
 * Reports network availability through IsConnected, which changes only when CheckNetworkConnection
 * runs, so callers call that method before reading the property.
 */
using Android.App;
using Android.Content;
using Android.Net;
using WelroTor.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(NetworkConnection))]
namespace WelroTor.Droid
{
    public class NetworkConnection : INetworkConnection
    {
        public bool IsConnected { get; set; }
        public void CheckNetworkConnection()
        {
            var connectivityManager = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
            var activeConnection = connectivityManager.ActiveNetworkInfo;
            // A connection still being set up counts as connected, and no active network at all
            // counts as offline.
            if ((activeConnection != null) && activeConnection.IsConnectedOrConnecting)
            {
                IsConnected = true;
            }
            else
            {
                IsConnected = false;
            }
        }
    }
}
