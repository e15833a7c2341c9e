using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using WelroTor;
using Xamarin.Forms;
using System.Collections.Generic;

// The app on the stand-in phone, started as the device starts it and used through the phone's console.
public static class App
{
    public static readonly Stubs.Screen Screen = new Stubs.Screen();
    public static readonly ParseStorage Storage = new ParseStorage();
    public static readonly List<string> Shown = new List<string>();
    public static string Text = "";

    static App()
    {
        Stubs.Phone.DataFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "welrotor-tests-" + Guid.NewGuid().ToString("N"))).FullName;
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("es-ES");
        Stubs.Phone.Show = line => { lock (Shown) Shown.Add(line); };
    }

    // A new attendee (or admin) of the demo hosted event, signed in.
    public static async Task<UserToken> SignInNew(bool admin = false)
    {
        var demo = (await Storage.GetUserToken("ASIST01"))[0];
        var user = new UserToken { Token = "T" + Guid.NewGuid().ToString("N"), Name = "Prueba " + Guid.NewGuid().ToString("N").Substring(0, 6), Role = "asistente", Admin = admin, HostedEventId = demo.HostedEventId };
        user.ID = await Storage.Save(user);
        await SignIn(user.Token);
        return user;
    }

    // A new start of the app on the phone; signedOut forgets the stored session first.
    public static async Task<string> Start(bool signedOut = false, bool online = true)
    {
        Stubs.Phone.IsConnected = online;
        while (Forms.PendingAlert is Forms.Alert alert)
            Forms.Answer(alert.Buttons.Last());
        while (PopupNavigation.Instance.PopupStack.Count > 0)
            await Do("back");
        // The app of the last start ends as its process would: its pages hear no more messages.
        foreach (var page in Pages(Application.Current?.MainPage))
            MessagingCenter.Unsubscribe<WelroTor.WelroTor, string>(page, "action");
        if (signedOut)
            System.IO.File.Delete(Path.Combine(Stubs.Phone.DataFolder, "properties.xml"));
        await Task.Run(() => Android.App.Activity.Launch(typeof(WelroTor.Droid.MainActivity).Assembly));
        return Text = await Screen.Settle();
    }

    static IEnumerable<Page> Pages(Page page) => page == null ? new Page[0]
        : new[] { page }.Concat(((page as NavigationPage)?.Pages ?? (page as TabbedPage)?.Children ?? new List<Page>()).SelectMany(Pages));

    public static async Task<string> SignIn(string token)
    {
        await Start(signedOut: true);
        await Do($"type {Number("campo")} {token}");
        return await Tap("INICIAR");
    }

    // An event as the phone keeps it.
    public static Event EventByName(string name) => WelroTor.WelroTor.EventDatabase.GetFirst<Event>(e => e.Name == name);

    public static async Task<string> Do(string command) => Text = await Screen.Do(command);

    public static Task<string> Tap(string text) => Do("tap " + Number(text));

    // The number of the nth control on the screen whose line holds the text.
    public static string Number(string text, int nth = 1)
    {
        var match = Regex.Matches(Text, @"^\[(\d+)\][^\n]*" + Regex.Escape(text), RegexOptions.Multiline).ElementAtOrDefault(nth - 1);
        Assert.True(match != null, $"no «{text}» on the screen:\n{Text}");
        return match.Groups[1].Value;
    }
}
