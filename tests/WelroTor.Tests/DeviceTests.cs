using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.Provider;
using WelroTor;
using WelroTor.DownLoadPhoto.Interface;
using WelroTor.Droid;
using WelroTor.Droid.DownloadPhoto;
using Xamarin.Forms;

// The Android head's services on the stand-in device.
public class DeviceTests
{
    [Fact]
    public async Task ReminderAddsAnEventWithATenMinuteAlarmAndFindsOnlyLiveOnes()
    {
        await App.Start();
        ICalendarDroid calendar = Reminder.Default;
        // The event is one day ahead and lasts one hour, and CreateCalendar reports success.
        Assert.True(await calendar.CreateCalendar(new Event { Name = "Charla", Date = DateTime.Now.AddDays(1), EndDate = DateTime.Now.AddDays(1).AddHours(1) }));
        var saved = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(Path.Combine(Stubs.Phone.DataFolder, "calendar.json")));
        var id = saved["events"].Last()["_id"].ToString();
        // The reminder stored with the event fires ten minutes ahead.
        Assert.Equal(10, (int)saved["reminders"].Last()["minutes"]);
        Assert.True(calendar.isOncalendar(id));
        // Unknown and empty ids are not found.
        Assert.False(calendar.isOncalendar("999999"));
        Assert.False(calendar.isOncalendar(""));
        // Deleting the row by "_id=" selection must make the lookup fail afterwards.
        Forms.Context.ContentResolver.Delete(CalendarContract.Events.ContentUri, "_id=" + id, null);
        Assert.False(calendar.isOncalendar(id));
    }

    [Fact]
    public void NetworkConnectionFollowsThePhone()
    {
        var connection = new NetworkConnection();
        // The state only reaches connection.IsConnected through CheckNetworkConnection, so each
        // change is followed by a check. The test ends with the phone connected again.
        Stubs.Phone.IsConnected = false;
        connection.CheckNetworkConnection();
        Assert.False(connection.IsConnected);
        Stubs.Phone.IsConnected = true;
        connection.CheckNetworkConnection();
        Assert.True(connection.IsConnected);
    }

    [Fact]
    public async Task DownloadSavesIntoTheEventsPicturesFolderOrReportsAFailure()
    {
        await App.Start();
        using var server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:18340/");
        server.Start();
        // The order matters: the first download gets the three bytes and the second gets a 404.
        _ = Task.Run(async () =>
        {
            var context = await server.GetContextAsync();
            context.Response.OutputStream.Write(new byte[] { 1, 2, 3 });
            context.Response.Close();
            context = await server.GetContextAsync();
            context.Response.StatusCode = 404;
            context.Response.Close();
        });
        var downloader = new AndroidDownload();
        // Take blocks until OnFileDownloaded adds a result, so each assertion waits for its own
        // download.
        var results = new System.Collections.Concurrent.BlockingCollection<bool>();
        downloader.OnFileDownloaded += (s, e) => results.Add(e.FileSaved);

        downloader.DownloadFile("http://127.0.0.1:18340/foto.png", "Convención");
        Assert.True(results.Take());
        // The file lands under the data folder's sdcard/Pictures, in the given folder, named after
        // the last part of the URL.
        var file = Path.Combine(Stubs.Phone.DataFolder, "sdcard", "Pictures", "Convención", "foto.png");
        Assert.Equal(new byte[] { 1, 2, 3 }, System.IO.File.ReadAllBytes(file));
        downloader.DownloadFile("http://127.0.0.1:18340/falta.png", "Convención");
        Assert.False(results.Take());
    }
}
