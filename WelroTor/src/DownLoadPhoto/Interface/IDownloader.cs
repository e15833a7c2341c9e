/*
 * Platform contract that downloads a URL into a named folder, reports the outcome through
 * OnFileDownloaded, and builds image sources from URLs.
 */
using System;
using Xamarin.Forms;


namespace WelroTor.DownLoadPhoto.Interface
{
    public interface IDownloader
    {
        void DownloadFile(string url, string folder);

        event EventHandler<DownloadEventArgs> OnFileDownloaded;

        ImageSource GenerateThumbImage(string url ,long usecond);

        ImageSource GetImage(string url);
    }
}
