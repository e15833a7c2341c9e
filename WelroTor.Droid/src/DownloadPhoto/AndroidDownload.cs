/*
 * Android IDownloader that saves remote files into a folder under the public Pictures directory,
 * loads images as ImageSources and grabs video frames as thumbnails. Downloads go through one
 * shared WebClient: DownloadFile starts the transfer, and the Completed handler reports the result
 * through OnFileDownloaded. A failure while starting the transfer is reported through the same
 * event.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using WelroTor.Droid.DownloadPhoto;
using Java.IO;
using Environment = Android.OS.Environment;
using LocalPath = System.IO.Path;
using System.IO;
using Android.App;
using Android.Graphics;
using Android.Media;
using Xamarin.Forms;
using System.Net;
using WelroTor.DownLoadPhoto.Interface;

[assembly: Dependency(typeof(AndroidDownload))]
namespace WelroTor.Droid.DownloadPhoto
{
    public static class AndroidApp
    {
        public static Java.IO.File _file;
        public static Java.IO.File _dir;
        public static Bitmap bitmap;
    }
    public class AndroidDownload : IDownloader
    {

        private WebClient webClient = new WebClient(); 
        public event EventHandler<DownloadEventArgs> OnFileDownloaded; 
        public void DownloadFile(string url, string folder) 
        {
            string path = LocalPath.Combine(Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures).AbsolutePath, folder);
            AndroidApp._dir = new Java.IO.File(Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures), folder) ;
            if (!AndroidApp._dir.Exists())
            {
                AndroidApp._dir.Mkdirs();
            }
            try
            {
                // Removing before adding keeps Completed attached once however often DownloadFile
                // runs, so each download raises a single event.
                webClient.DownloadFileCompleted -= Completed;
                webClient.DownloadFileCompleted += Completed;
                // The saved file takes the last segment of the URL as its name, so a URL ending in
                // /a/b.jpg is saved as b.jpg inside the folder.
                string fullPath = LocalPath.Combine(path, LocalPath.GetFileName(url));
                webClient.DownloadFileAsync(new Uri(url), fullPath);
            }
            catch (Exception)
            {
                // Failures while starting, such as a malformed URL or the WebClient still busy
                // with an earlier download, are reported as an unsuccessful download instead of
                // being thrown.
                if (OnFileDownloaded != null) 
                {
                    OnFileDownloaded(this, new DownloadEventArgs(false));    
                }
            }
        }
        public ImageSource GenerateThumbImage(string url, long usecond)
        {
            MediaMetadataRetriever retriever = new MediaMetadataRetriever();
            try
            {
                retriever.SetDataSource(url, new Dictionary<string, string>());
                // The Android API takes this time in microseconds and returns null when no frame
                // is found, which falls through to the final return of null.
                Bitmap image = retriever.GetFrameAtTime(usecond);
                if (image != null)
                {
                    MemoryStream ms = new MemoryStream();
                    image.Compress(Bitmap.CompressFormat.Png, 0, ms);
                    image.Recycle();
                    byte[] bitmapData;
                    bitmapData = ms.ToArray();
                    // Each time the ImageSource opens the image it gets a new stream over the same
                    // byte array.
                    return ImageSource.FromStream(() => new MemoryStream(bitmapData));

                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
            finally
            {
                // Runs on every path, including the early return of the thumbnail.
                retriever.Release();
            }
            return null;
        }
        private void Completed(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (OnFileDownloaded != null) 
                {
                    OnFileDownloaded(this, new DownloadEventArgs(false));
                }
            }
            else
            {
                if (OnFileDownloaded != null) 
                {
                    OnFileDownloaded(this, new DownloadEventArgs(true));    
                }
            }
        }

        public ImageSource GetImage(string url)
        {
            // Runs synchronously on the shared WebClient, and errors here are not caught.
            byte[] image= webClient.DownloadData(url);
            return ImageSource.FromStream(() => new MemoryStream(image));
        }
    }

}
