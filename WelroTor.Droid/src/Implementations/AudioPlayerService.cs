using Android.App;
using Android.Media;
using Android.OS;
using WelroTor.Droid;
using WelroTor.Droid.Implementations;
using WelroTor.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(AudioPlayerService))]
namespace WelroTor.Droid.Implementations
{
    public class AudioPlayerService : IAudioPlayerService
    {
        MediaPlayer _mediaPlayer;

        public bool PlayBeep()
        {
            // Each call creates a new player and replaces the field, so the earlier player is
            // released first.
            _mediaPlayer?.Release();
            _mediaPlayer = MediaPlayer.Create(Android.App.Application.Context, Resource.Raw.beep);
            _mediaPlayer.Start();
            return true;
        }
    }
}
