/*
 * Event payload that reports whether a finished download left its file saved.
 */
using System;

namespace WelroTor.DownLoadPhoto.Interface
{
    public class DownloadEventArgs : EventArgs
    {
        public bool FileSaved;

        public DownloadEventArgs(bool fileSaved)
        {
            FileSaved = fileSaved;
        }
    }
}
