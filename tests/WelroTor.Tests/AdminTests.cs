/*
 * These tests drive the admin tab (tab 7) as a newly signed-in admin, through the phone's console
 * commands, and compare what the screen shows with what ParseStorage reads from the server. The
 * rating test starts a local HttpListener and points Constants.UrbanApi at it. This catches the
 * push request sent after the admin confirms a reminder, so its JSON body can be checked. The
 * comments test seeds its own comment with a Guid in the text, so only this run's row can match.
 * The attendance test registers the admin from the absent list, then finds them in the present
 * list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WelroTor;

// The admin tab: rating results, reminders, comment reports and attendance.
public class AdminTests
{
    [Fact]
    public async Task RatingResultsThenUsersLeftSearchedAndRemindedByPush()
    {
        var admin = await App.SignInNew(admin: true);
        await App.Do("tab 7");
        await App.Tap("Calificaciones");
        await App.Tap("Panel de innovación");
        var counts = await App.Storage.GetEventRateCount(App.EventByName("Panel de innovación"));
        // The header shows users who rated against all users of the hosted event, as "rated /
        // total".
        Assert.Contains($"{counts.TotalRates.TotalRates} / {counts.TotalRates.TotalUsers}", App.Text);
        // Rates is indexed by stars minus one, so Rates[3] is the 4-star count. ParseStorageTests
        // shows two 4-star votes landing at index 3.
        Assert.Contains($"4 estrellas · {counts.Rates[3].Count} calificaciones", App.Text);

        await App.Tap("Usuarios sin calificar");
        // The new admin has not rated, so it is listed. Searching "Ana" then drops it, because its
        // name is "Prueba" plus a short Guid.
        Assert.Contains("› " + admin.Name, App.Text);
        var text = await App.Do($"type {App.Number("buscar")} Ana");
        Assert.DoesNotContain("› " + admin.Name, text);
        // The listener is running before the row is tapped, so the push request has somewhere to
        // go. UrbanApi is static and is left pointing here after the test.
        using var push = new HttpListener();
        push.Prefixes.Add("http://127.0.0.1:18339/");
        push.Start();
        Constants.UrbanApi = "http://127.0.0.1:18339/";
        await App.Tap("› Ana");
        Assert.Contains("!! Enviar mensaje: ¿Desea enviar una notificación?", App.Text);
        // The command is started but not awaited, so the listener can take the request it sends.
        // It is awaited only after the listener has read the body and answered 202.
        var answered = App.Do("answer Aceptar");
        var context = await push.GetContextAsync();
        var body = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
        context.Response.StatusCode = 202;
        context.Response.Close();
        await answered;
        // The push is addressed by named_user, and the test expects the demo token ASIST01 for the
        // Ana row.
        Assert.Equal("ASIST01", (string)body["audience"]["named_user"]);
    }

    [Fact]
    public async Task CommentsReportByEventWithSearchThenAppAndOthers()
    {
        var admin = await App.SignInNew(admin: true);
        var evento = App.EventByName("Conferencia magistral");
        var content = "Muy clara " + Guid.NewGuid();
        // The comment is tied to the event and to the admin's hosted event with the subject
        // "evento", so it belongs under the Eventos report.
        await App.Storage.Save(new Comment { EventId = evento.ID, Content = content, Subject = "evento", HostedEventId = admin.HostedEventId });
        await App.Do("tab 7");
        await App.Tap("Comentarios");
        await App.Tap("Eventos");
        // Searching "conferencia" must filter the event list, so Clausura disappears.
        var text = await App.Do($"type {App.Number("buscar")} conferencia");
        Assert.DoesNotContain("Clausura", text);
        Assert.Contains(content, await App.Tap("Conferencia magistral"));
        await App.Do("back");
        // Two steps back return to the report chooser, with Aplicacion and Otros. The assertions
        // that follow rely on seeded comments: one in Aplicacion and a different one in Otros.
        await App.Do("back");
        Assert.Contains("Muy útil la agenda.", await App.Tap("Aplicacion"));
        await App.Do("back");
        Assert.DoesNotContain("Muy útil la agenda.", await App.Tap("Otros"));
        Assert.Contains("Falta señalización a la Sala B.", App.Text);
    }

    /// <summary>
    /// Opens Asistencia and reads the number the picker prints before "Registro y bienvenida", then
    /// picks that entry. It runs again after going back, because the lists belong to the picked
    /// event.
    /// </summary>
    static async Task PickRegistro()
    {
        await App.Tap("Asistencia");
        var index = System.Text.RegularExpressions.Regex.Match(App.Text, @"(\d+) Registro y bienvenida").Groups[1].Value;
        await App.Do($"pick {App.Number("elegir")} {index}");
    }

    [Fact]
    public async Task AttendanceCountsListsAndRegistersAnAbsentUser()
    {
        var admin = await App.SignInNew(admin: true);
        await App.Do("tab 7");
        await PickRegistro();
        await App.Tap("Ausentes");
        await App.Do($"type {App.Number("buscar")} {admin.Name}");
        await App.Tap("› " + admin.Name);
        Assert.Contains("!! ¡Registrado!", await App.Tap("Registrar"));
        await App.Do("answer OK");
        // Exactly one Attendance exists for this new user, and it points at the picked event.
        var saved = await App.Storage.GetAll<Attendance>(filters: new Dictionary<string, object> { { "UserId", admin.ID } });
        Assert.Equal(App.EventByName("Registro y bienvenida").ID, Assert.Single(saved).TodoItemId);
        await App.Do("back");
        await App.Do("back");
        await PickRegistro();
        await App.Tap("Presentes");
        // After the same event is picked again, the admin now appears among the present users.
        Assert.Contains("› " + admin.Name, await App.Do($"type {App.Number("buscar")} {admin.Name}"));
    }
}
