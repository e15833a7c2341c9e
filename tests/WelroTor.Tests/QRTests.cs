/*
 * Walks an attendee through QR attendance. A new user opens the scanner from the toolbar, toggles
 * the flash and scans a valid code twice and an unknown code once. The scanner is closed without
 * scanning, and a single attendance row must remain for that user. A start page is then pushed
 * with only that user in its list, and QRService.ScanResult is called directly. The thanks must
 * still appear, and no error line may follow it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GoogleVisionBarCodeScanner;
using System.Linq;
using WelroTor;
using Xamarin.Forms;

// QR attendance from the toolbar.
public class QRTests
{
    [Fact]
    public async Task AValidCodeSavesAttendanceOnceAndThanksAnUnknownCodeIsRefused()
    {
        var user = await App.SignInNew();
        await App.Tap("qrcode");
        Assert.Contains("[cámara]", App.Text);
        // The flag is read before the tap so the assert checks only that the tap flips it,
        // whatever its starting value.
        var flash = Methods.FlashlightOn;
        await App.Tap("Flash");
        Assert.NotEqual(flash, Methods.FlashlightOn);
        Assert.Contains("Gracias por asistir al evento: Registro y bienvenida", await App.Do("scan QR-001"));
        Assert.Matches("Registro y bienvenida · Asistencia ✓", await App.Tap("Cerrar"));

        await App.Tap("qrcode");
        // A second scan of the same code still thanks the user by name, but the Assert.Single
        // below shows it adds no second row.
        Assert.Contains(user.Name + ", gracias por asistir", await App.Do("scan QR-001"));
        await App.Tap("Cerrar");
        await App.Tap("qrcode");
        Assert.Contains("El código que escaneaste no es válido", await App.Do("scan QR-999"));
        await App.Tap("Cerrar");
        await App.Tap("qrcode");
        // "Regresar" leaves the scanner without scanning, so the camera placeholder must be gone.
        Assert.DoesNotContain("[cámara]", await App.Tap("Regresar"));
        // Filtering by this user's ID keeps other tests' attendees out: two valid scans and one
        // invalid scan leave exactly one row.
        Assert.Single(await App.Storage.GetAll<Attendance>(filters: new Dictionary<string, object> { { "UserId", user.ID } }));

        // The start page's agenda has no token: the refresh that a scan asks of it loads nothing.
        Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.Navigation.PushAsync(new StartPage(new List<UserToken> { user })));
        await App.Do("show");
        await App.Tap("Agenda");
        // The count of lines shown so far marks where the scan's output starts, so the error check
        // below looks only at later lines.
        var shown = App.Shown.Count;
        // The scan result is fed in directly on the main thread instead of through the camera.
        Device.BeginInvokeOnMainThread(() => WelroTor.Services.QRService.ScanResult("QR-001"));
        Assert.Contains(user.Name + ", gracias por asistir", await App.Do("show"));
        Assert.DoesNotContain(App.Shown.Skip(shown), line => line.StartsWith("Error en la aplicación"));
    }
}
