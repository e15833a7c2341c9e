// Stand-in for Android's android.media (MediaPlayer, MediaMetadataRetriever) and android.graphics.Bitmap
// as Xamarin.Android binds them. The device has a speaker line and no video decoder.
using System.Collections.Generic;
using System.IO;

namespace Android.Media
{
    public class MediaPlayer
    {
        readonly int resource;
        MediaPlayer(int resource) { this.resource = resource; }
        public static MediaPlayer Create(Android.Content.Context context, int resid) => new MediaPlayer(resid);
        public void Start() => Stubs.Phone.Show($"♪ (sonido {resource:x})");
        public void Release() { }
    }

    public class MediaMetadataRetriever
    {
        public void SetDataSource(string path, IDictionary<string, string> headers) { }
        // No decoder here, so no frame.
        public Android.Graphics.Bitmap GetFrameAtTime(long timeUs) => null;
        public void Release() { }
    }
}

namespace Android.Graphics
{
    public class Bitmap
    {
        public enum CompressFormat { Png }
        Bitmap() { }
        public bool Compress(CompressFormat format, int quality, Stream stream) => false;
        public void Recycle() { }
    }
}
