using System;

namespace WelroTor
{
    /// <summary>
    /// An entry of a menu list: its title and the page it stands for.
    /// </summary>
    public class ListPageItem
    {
        public string Title { get; set; }
        public Type Page { get; set; }
    }

    /// <summary>
    /// Tells the page that opened another whether it ended with a result (a rating saved).
    /// </summary>
    public class DataEventArgs : EventArgs
    {
        public bool Result { get; }

        public DataEventArgs(bool result)
        {
            Result = result;
        }
    }
}
