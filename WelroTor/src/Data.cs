using System.Collections.Generic;
using WelroTor.Model;

namespace WelroTor
{
    /// <summary>
    /// What the loading page and the tabs have downloaded, shared between pages.
    /// </summary>
    public static class Data
    {
        public static List<Event> myEvents;
        public static List<File> myFiles;
        public static List<Pictures> myPictures;
    }

    /// <summary>
    /// The Parse config params, as last downloaded.
    /// </summary>
    public static class ParseConfiguration
    {
        public static Dictionary<string, object> Values = new Dictionary<string, object>();
    }
}
