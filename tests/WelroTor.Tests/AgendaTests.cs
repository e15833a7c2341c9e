using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WelroTor;

// Loading, the agenda, an event's detail and the agenda item editor.
public class AgendaTests
{
    [Fact]
    public async Task LoadingOffersRecargarAfterAFailureAndOfflineUsesTheLocalEvents()
    {
        var user = await App.SignInNew();
        var broken = await App.Storage.Save(new Attendance { HostedEventId = user.HostedEventId, TodoItemId = "x" });
        try
        {
            Assert.Contains("Recargar", await App.Start());
        }
        finally
        {
            await App.Storage.Delete(new Attendance { Id = broken });
        }
        // The star marks the current tab, as "3 Mensajes*" does in LauncherTests.
        Assert.Contains("1 Agenda*", await App.Tap("Recargar"));

        // Starting offline puts the phone in airplane mode. The app warns about the connection but
        // still lists events from the local database.
        var text = await App.Start(online: false);
        Assert.Contains("!! Aviso: Comprueba la conexión a Internet", text);
        Assert.Contains("Conferencia magistral", text);
    }

    [Fact]
    public async Task AgendaGroupsUpcomingEventsByDayAndMarksAttendanceOnRefresh()
    {
        var user = await App.SignInNew();
        // Day headers are printed as "-- day --". The seeded upcoming events span exactly three
        // distinct days, and Panel de innovación is not among them.
        var days = Regex.Matches(App.Text, "^-- (.*) --", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
        Assert.Equal(3, days.Distinct().Count());
        Assert.DoesNotContain("Panel de innovación", App.Text);
        Assert.DoesNotContain("Asistencia ✓", App.Text);

        var evento = App.EventByName("Clausura");
        // A fresh attendance for Clausura only shows after the list is refreshed, and only on that
        // event's line.
        await App.Storage.Save(new Attendance { UserId = user.ID, TodoItemId = evento.ID, HostedEventId = user.HostedEventId, AttendanceDate = DateTime.Now });
        var text = await App.Do("refresh " + App.Number("lista"));
        Assert.Matches("Clausura · Asistencia ✓", text);
        Assert.DoesNotMatch("Conferencia magistral · Asistencia", text);
    }

    [Fact]
    public async Task DetailShowsTheSpanishDateAddsToTheCalendarOnceAndSendsAQuestion()
    {
        await App.SignInNew();
        var evento = App.EventByName("Conferencia magistral");
        var text = await App.Tap("Conferencia magistral");
        // Day names are indexed by DayOfWeek (Sunday is 0) and carry no accents, and day 1 is
        // written "1 ero". For example, a Tuesday the 1st must read "Martes 1 ero de ".
        var day = new[] { "Domingo", "Lunes", "Martes", "Miercoles", "Jueves", "Viernes", "Sabado" }[(int)evento.Date.DayOfWeek];
        Assert.Contains($"{day} {(evento.Date.Day == 1 ? "1 ero" : evento.Date.Day.ToString())} de ", text);

        Assert.Contains("!! Agregado", await App.Tap("Agregar al Calendario"));
        Assert.Contains("1 Agenda*", await App.Do("answer OK"));
        // The calendar entry just written is the last one in calendar.json, and the app's calendar
        // service must find it.
        Assert.True(Reminder().isOncalendar(LastCalendarId()));
        // Reopening the event shows the button disabled, so it cannot be added a second time.
        Assert.Contains("botón: Evento Agregado (inactivo)", await App.Tap("Conferencia magistral"));

        await App.Tap("Pregunta");
        // An empty question is refused with an alert before anything is sent.
        Assert.Contains("!! Info: ¡No puede dejar el campo vacio!", await App.Tap("Enviar"));
        await App.Do("answer OK");
        var question = "¿Habrá diapositivas? " + Guid.NewGuid();
        await App.Do($"type {App.Number("texto")} {question}");
        Assert.Contains("¡Gracias por participar!", await App.Tap("Enviar"));
        // The Guid in the text makes the saved comment unique, so Single proves one row was
        // stored, for this event.
        var saved = await App.Storage.GetAll<Comment>(filters: new Dictionary<string, object> { { "Content", question } });
        Assert.Equal(evento.ID, Assert.Single(saved).EventId);
    }

    static ICalendarDroid Reminder() => WelroTor.WelroTor.TodoCalendar;

    static string LastCalendarId() => Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(Stubs.Phone.DataFolder, "calendar.json")))["events"].Last()["_id"].ToString();

    [Fact]
    public async Task ItemEditorSavesAnItemAndCancelAndDeleteGoBack()
    {
        await App.SignInNew();
        var name = "Nueva charla " + Guid.NewGuid();
        await App.Tap("Agregar");
        // Cancelar from a fresh editor returns to the agenda without saving.
        Assert.Contains("1 Agenda*", await App.Tap("Cancelar"));
        await App.Tap("Agregar");
        await App.Do($"type {App.Number("campo")} {name}");
        Assert.Contains("1 Agenda*", await App.Tap("Guardar"));
        // The Guid name makes Single prove that Guardar stored exactly one Event.
        Assert.Single(await App.Storage.GetAll<Event>(filters: new Dictionary<string, object> { { "Name", name } }));
        await App.Tap("Agregar");
        // Eliminar on a fresh editor also just returns to the agenda.
        Assert.Contains("1 Agenda*", await App.Tap("Eliminar"));
    }
}
