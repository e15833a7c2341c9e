// Stand-in for the Octane.Xamarin.Forms.VideoPlayer package: video sources and a player view whose clock
// runs while it has a source and is on screen.
using System;
using Octane.Xamarin.Forms.VideoPlayer.Events;
using Xamarin.Forms;

namespace Octane.Xamarin.Forms.VideoPlayer.Events
{
    public class VideoPlayerEventArgs : EventArgs { }
}

namespace Octane.Xamarin.Forms.VideoPlayer
{
    public abstract class VideoSource
    {
        // An absolute URI is streamed, anything else is a local file, as with Xamarin.Forms image sources.
        public static implicit operator VideoSource(string source) =>
            source == null ? null : Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file"
                ? new UriVideoSource { Uri = uri } : (VideoSource)new FileVideoSource { File = source };
    }

    public class UriVideoSource : VideoSource
    {
        public Uri Uri { get; set; }
    }

    public class FileVideoSource : VideoSource
    {
        public string File { get; set; }
    }

    public class VideoPlayer : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(VideoSource),
            typeof(VideoPlayer), null, propertyChanged: (b, o, n) => ((VideoPlayer)b).Play());

        public VideoSource Source
        {
            get => (VideoSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public TimeSpan CurrentTime { get; private set; }
        public event EventHandler<VideoPlayerEventArgs> TimeElapsed;

        public void Seek(int seconds)
        {
            CurrentTime += TimeSpan.FromSeconds(seconds);
            if (CurrentTime < TimeSpan.Zero)
                CurrentTime = TimeSpan.Zero;
        }

        void Play()
        {
            CurrentTime = TimeSpan.Zero;
            var source = Source;
            if (source == null)
                return;
            // One tick a second while this source stays set and the view is attached to the app; it stops once
            // the view has been shown and is gone.
            var shown = false;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                Element root = this;
                while (root.Parent != null)
                    root = root.Parent;
                if (Source != source)
                    return false;
                if (root != Application.Current)
                    return !shown;
                shown = true;
                CurrentTime += TimeSpan.FromSeconds(1);
                TimeElapsed?.Invoke(this, new VideoPlayerEventArgs());
                return true;
            });
        }
    }
}
