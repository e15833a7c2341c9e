/*
 * Turns a scanned QR code into an attendance record for the current user. OnQRClicked asks for the
 * scanner's required permissions and opens the scanner popup. ScanResult takes each decoded code,
 * lets only one registration run at a time through the static processing flag, and hands the code
 * to RegisterQR. RegisterQR matches the code against locally stored events. It then thanks a user
 * who already attended, saves a new attendance remotely and then locally, or reports an invalid
 * code, each time through a confirmation popup queued on the main thread.
 */
using System;
using System.Threading.Tasks;
using WelroTor.Utils;
using WelroTor.View;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;


using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace WelroTor.Services
{
    public static class QRService
    {
        /// <summary>
        /// Static, so it is shared by all calls; while it is true, further codes are dropped rather
        /// than queued.
        /// </summary>
        private static bool processing = false;
        static Page Cpage;
        public static async Task OnQRClicked(Page page)
        {
            Cpage = page;
           
            // The scanner popup opens only when the permission request resolves to true; otherwise
            // nothing is shown.
            if (await GoogleVisionBarCodeScanner.Methods.AskForRequiredPermission())
                await PopupNavigation.Instance.PushAsync(new ScannerPopup());
        }
        public static void ScanResult(string code)
        {
            // A code that arrives while a registration is still running is ignored.
            if (processing)
                return;

            processing = true;

            // The flag is cleared when the task ends, whether it succeeded or threw, so one
            // failure does not block later scans; a failure is told to the user.
            RegisterQR(code).ContinueWith((arg) => {
                processing = false;
                // The continuation can run off the UI thread, so the error popup is pushed through
                // BeginInvokeOnMainThread.
                if (arg.IsFaulted)
                    Device.BeginInvokeOnMainThread(async () => await PopupNavigation.Instance.PushAsync(new ConfirmationPage
                    {
                        Title = "Asistencia",
                        Message = "No se pudo registrar la asistencia, por favor intente de nuevo."
                    }));
            });
        }
        public static async Task RegisterQR(string code)
        {
            // The Properties indexer throws if HostedEventId was never stored; the task then
            // faults and ScanResult shows the retry popup.
            var hostedeventid = Application.Current.Properties["HostedEventId"].ToString();
            // Only events with this exact QRCode and EnableStars false qualify. With no match,
            // codeEvent is null, and unless the lookup below still finds a row, the invalid-code
            // branch runs.
            var codeEvent = WelroTor.EventDatabase.GetFirst<Event>((w) => w.QRCode == code && !w.EnableStars);
            // A locally stored attendance for the scanned event short-circuits the save, and the
            // user is only thanked again.
            var attendance = WelroTor.EventDatabase.GetFirst<Attendance>((att) => att.TodoItemId.Equals(codeEvent?.ID));
            var Name = Application.Current.Properties["UserName"].ToString();
            Console.WriteLine($"{codeEvent?.Name} {attendance?.TodoItemId} {Name}");
            if (attendance != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                 {
                     await PopupNavigation.Instance.PushAsync(new ConfirmationPage
                     {
                         Title = "Asistencia",
                         Message = Name + ", gracias por asistir",
                         ButtonColor = "Green"
                     });
                 });

                // Subscribers to "action" on the app object are notified even though nothing new
                // was saved.
                MessagingCenter.Send<WelroTor, string>((WelroTor)Application.Current, "action", "");
                return;
            }
            else if (codeEvent != null)
            {
                // The remote save runs first, and its returned id becomes the local record's Id,
                // so the local copy is written only after the backend returns an id.
                var result = await WelroTor.TodoManager.Save(new Attendance
                {
                    TodoItemId = codeEvent.ID,
                    UserId = Application.Current.Properties["UserId"].ToString(),
                    AttendanceDate = DateTime.Now,
                    HostedEventId = hostedeventid
                });
                // A null or empty id counts as failure: nothing is stored locally and the retry
                // message is shown.
                if (!string.IsNullOrEmpty(result))
                {
                    WelroTor.EventDatabase.Save(new Attendance
                    {
                        Id = result,
                        AttendanceDate = DateTime.Now,
                        TodoItemId = codeEvent.ID,
                        HostedEventId = hostedeventid,
                        UserId = Application.Current.Properties["UserId"].ToString()
                    });
                   
                    MessagingCenter.Send<WelroTor, string>((WelroTor)Application.Current, "action", "");
                    Device.BeginInvokeOnMainThread(async () =>
                     {
                         await PopupNavigation.Instance.PushAsync(new ConfirmationPage
                         {
                             Title = "Asistencia",
                             Message = Name + ", Gracias por asistir al evento: " + codeEvent.Name,
                             ButtonColor = "Green"
                         });
                     });
                    return;
                }
                else{
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupNavigation.Instance.PushAsync(new ConfirmationPage
                        {
                            Title = "Asistencia",
                            Message = "No se pudo registrar la asistencia, por favor intente de nuevo."
                        });
                    });
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(new ConfirmationPage
                    {
                        Title = "Asistencia",
                        Message = "El código que escaneaste no es válido"

                    });
                });
            }
            return;
        }
    }
}
