// Stand-in for the Xam.Plugin.Media package: the photo gallery gives the file named on the phone
// (Stubs.Phone.NextPhoto), once; no photo picked gives null.
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Large }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
    }

    public class MediaImplementation
    {
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var path = Stubs.Phone.NextPhoto;
            Stubs.Phone.NextPhoto = null;
            return Task.FromResult(path == null ? null : new MediaFile(path));
        }
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }
}
