using System.Threading.Tasks;
using Android.Content;
using WelroTor.Droid;
using WelroTor.Interface;
using Xamarin.Forms;

[assembly: Dependency(typeof(Share_Android))]
namespace WelroTor.Droid
{
    public class Share_Android : IShare
    {
        // Hands the media's URL to the apps that take a shared video or image.
        public Task Share(string url, string type)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType(type == "video" ? "video/*" : "image/*");
            intent.PutExtra(Intent.ExtraText, url);
            Forms.Context.StartActivity(intent);
            return Task.CompletedTask;
        }
    }
}
