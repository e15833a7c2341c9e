// Stand-in for Android's android.content (Context, ContentValues, Intent), android.net.Uri and
// android.app.Application/Activity as Xamarin.Android binds them: the app's context on the stand-in device.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Android.Content
{
    public class Context
    {
        public const string ConnectivityService = "connectivity";
        public ContentResolver ContentResolver => ContentResolver.Device;
        public Context ApplicationContext => Android.App.Application.Context;
        public Java.IO.File GetDatabasePath(string name) =>
            new Java.IO.File(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Stubs.Phone.DataFolder, "databases")).FullName + "/" + name);
        /// <summary>
        /// Only the connectivity service exists in this stub: any other name gives null, whereas
        /// Android returns a manager for each system service it knows.
        /// </summary>
        public object GetSystemService(string name) => name == ConnectivityService ? new Android.Net.ConnectivityManager() : null;

        // The device shows the share sheet with what the app hands over.
        public void StartActivity(Intent intent) =>
            Stubs.Phone.Show($"Compartir ({intent.Type}): {string.Join(" ", intent.Extras.Values)}");
    }

    public class ContentValues
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public void Put(string key, object value) => Values[key] = value;
    }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraText = "android.intent.extra.TEXT";
        public string Action, Type;
        internal readonly Dictionary<string, string> Extras = new Dictionary<string, string>();
        public Intent(string action) { Action = action; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
    }
}

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; } = new Application();
    }

    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }

        // The launcher starts the app's main activity (marked MainLauncher) on the main thread.
        public static Activity Launch(System.Reflection.Assembly app)
        {
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var started = new System.Threading.Tasks.TaskCompletionSource<Activity>();
            Xamarin.Forms.Platform.Android.MainThread.Post(() =>
            {
                try { var activity = (Activity)System.Activator.CreateInstance(type); activity.OnCreate(null); started.SetResult(activity); }
                catch (System.Exception e) { started.SetException(e); }
            });
            return started.Task.GetAwaiter().GetResult();
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class ActivityAttribute : System.Attribute
    {
        public string Label;
        public bool MainLauncher;
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        internal Uri(string text) { this.text = text; }
        /// <summary>
        /// Takes all the text after the last slash, so a query or fragment stays in and nothing is
        /// decoded, whereas Android gives only the decoded last segment of the path.
        /// </summary>
        public string LastPathSegment => text.Substring(text.LastIndexOf('/') + 1);
        public override string ToString() => text;
    }
}
