namespace WelroTor.Droid
{
    // The ids Xamarin.Android generates for Resources/.
    public partial class Resource
    {
        public partial class Raw
        {
            public const int beep = 0x7f0b0000;
        }
    }
}
