/*
 * Starts the built launcher as a separate process with a fresh device folder and feeds it commands
 * through a pipe. It checks that piped input is echoed and that the commands sign in and switch
 * tabs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

// The launcher: the device started from the command line, its console fed from a pipe.
public class LauncherTests
{
    [Fact]
    public async Task PipedCommandsSignInAndReachTheTabs()
    {
        // The launcher's output folder is found by swapping tests/WelroTor.Tests for
        // stubs/Launcher in this test's own path, so both builds need the same layout.
        var launcher = AppContext.BaseDirectory.Replace(Path.Combine("tests", "WelroTor.Tests"), Path.Combine("stubs", "Launcher"));
        var device = Path.Combine(Path.GetTempPath(), "welrotor-launcher-" + Guid.NewGuid().ToString("N"));
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(launcher, "Launcher.dll")}\" \"{device}\"") { RedirectStandardInput = true, RedirectStandardOutput = true };
        using var process = Process.Start(start);
        // The commands type the demo token into control 1, tap 2 to sign in, open tab 3 and quit.
        // Because stdin is redirected, each line is echoed with "> ".
        await process.StandardInput.WriteAsync("type 1 ASIST01\ntap 2\ntab 3\nquit\n");
        process.StandardInput.Close();
        var output = await process.StandardOutput.ReadToEndAsync();
        await process.WaitForExitAsync();
        Assert.Contains("> tap 2", output);
        Assert.Contains("Pestañas: 1 Agenda | 2 Evaluaciones | 3 Mensajes*", output);
    }
}
