using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

// The app on the stand-in phone, started as the device starts it and used through the phone's console.
public static class App
{
    public static readonly Stubs.Screen Screen = new Stubs.Screen();
    public static string Text = "";

    static App()
    {
        Stubs.Phone.DataFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "welrotor-tests-" + Guid.NewGuid().ToString("N"))).FullName;
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("es-ES");
    }

    // A new start of the app on the phone; signedOut forgets the stored session first.
    public static async Task<string> Start(bool signedOut = false)
    {
        Stubs.Phone.IsConnected = true;
        while (Forms.PendingAlert is Forms.Alert alert)
            Forms.Answer(alert.Buttons.Last());
        while (PopupNavigation.Instance.PopupStack.Count > 0)
            await Do("back");
        if (signedOut)
            File.Delete(Path.Combine(Stubs.Phone.DataFolder, "properties.xml"));
        await Task.Run(() => Android.App.Activity.Launch(typeof(WelroTor.Droid.MainActivity).Assembly));
        return Text = await Screen.Settle();
    }

    public static async Task<string> SignIn(string token)
    {
        await Start(signedOut: true);
        await Do($"type {Number("campo")} {token}");
        return await Tap("INICIAR");
    }

    public static async Task<string> Do(string command) => Text = await Screen.Do(command);

    public static Task<string> Tap(string text) => Do("tap " + Number(text));

    // The number of the first control on the screen whose line holds the text.
    public static string Number(string text)
    {
        var match = Regex.Match(Text, @"^\[(\d+)\][^\n]*" + Regex.Escape(text), RegexOptions.Multiline);
        Assert.True(match.Success, $"no «{text}» on the screen:\n{Text}");
        return match.Groups[1].Value;
    }
}
