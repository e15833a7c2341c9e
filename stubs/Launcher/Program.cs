// Stand-in for the Android launcher: the device (data folder = arg 0) starts the app's launcher activity,
// then its console prints the screen and runs the commands read from stdin, one a line.
using System;
using System.Globalization;
using System.IO;

if (args.Length > 0) Stubs.Phone.DataFolder = Path.GetFullPath(args[0]);
Directory.CreateDirectory(Stubs.Phone.DataFolder);
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = new CultureInfo("es-ES");
var screen = new Stubs.Screen();
Android.App.Activity.Launch(typeof(WelroTor.Droid.MainActivity).Assembly);
Console.WriteLine(await screen.Settle());
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
{
    if (Console.IsInputRedirected) Console.WriteLine("> " + line);
    Console.WriteLine(await screen.Do(line));
}
