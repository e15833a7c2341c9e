/*
 * Media item mapped by Parse attributes, with image or video flags and a video source derived on
 * request.
 */
using System;
using SQLite;
using Octane.Xamarin.Forms.VideoPlayer;

namespace WelroTor.Model
{
    [ParseClass(Name = "Media")]
    public class Media
    {
        [ParseProperty(Name = "Media")]
        public string Url { get; set; }

        [ParseProperty(Name = "Group")]
        public string Group { get; set; }

        [ParseProperty(Name = "Type")]
        public string Type { get; set; }

        public bool IsVideo { get; set; }
        public bool IsImage { get; set; }
        public UriVideoSource MediaUri { get; set; }

        /// <summary>
        /// Converts Url to a VideoSource and casts the result to UriVideoSource, so Url must be set
        /// before this is called.
        /// </summary>
        public void MakeUri()
        { MediaUri = (UriVideoSource)(VideoSource)Url; }

        /// <summary>
        /// Any Type other than exactly "video", null included, sets IsImage; the method only sets
        /// flags and never clears them.
        /// </summary>
        public void ValidateType()
        {
            if (Type == "video")
                IsVideo = true;
            else
                IsImage = true;
        }
    }
}
