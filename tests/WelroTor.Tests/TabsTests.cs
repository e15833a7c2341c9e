/*
 * Tests the tabs shown after sign-in. Evaluations save a rating only after a confirmation, store a
 * decline as -1, refuse a fourth change and keep separate ratings for each user. Messages must
 * show exactly three entries in a fixed order. Photos open an album item in a popup that can be
 * viewed full screen, downloaded and shared, and uploads are stored as proposed media. Materials
 * open a server file link, and comments refuse empty text and save the chosen subject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WelroTor;
using WelroTor.Model;

// The evaluations, messages, photos (with an upload), materials and comments tabs.
public class TabsTests
{
    [Fact]
    public async Task EvaluationsRateAfterConfirmingDeclineAndStopAtTheChangeLimit()
    {
        var user = await App.SignInNew();
        await App.Do("tab 2");
        // This event must not be listed in the evaluations tab.
        Assert.DoesNotContain("Conferencia magistral", App.Text);
        await App.Tap("Panel de innovación");
        // Tapping the fourth star control asks for confirmation; the rating read back later is 4.
        Assert.Contains("!! ¿Está seguro de su evaluación?", await App.Do("tap " + App.Number("toque: ☆", 4)));
        Assert.Matches("Panel de innovación · Evaluado ★", await App.Do("answer Si"));
        var evento = App.EventByName("Panel de innovación");
        // Assert.Single returns the lone rating, so its Rate is checked in the same expression.
        Assert.Equal(4, Assert.Single(await App.Storage.GetItemUserRating(user.ID, evento.ID)).Rate);

        await App.Tap("Recorrido opcional");
        await App.Tap("No asistí");
        await App.Do("answer Si");
        var declined = App.EventByName("Recorrido opcional");
        // Declining with "No asistí" stores -1 instead of a star count.
        Assert.Equal(-1, Assert.Single(await App.Storage.GetItemUserRating(user.ID, declined.ID)).Rate);

        // Two more ratings, 5 then 3, on the same event; with the first rating of 4, that makes
        // three saves.
        foreach (var star in new[] { 5, 3 })
        {
            await App.Tap("Panel de innovación");
            await App.Do("tap " + App.Number("toque", star));
            await App.Do("answer Si");
        }
        await App.Tap("Panel de innovación");
        // The fourth attempt is refused, and the stored rate stays at 3, the last accepted value.
        Assert.Contains("!! Lo sentimos: Solo se permiten 3 intentos", await App.Do("tap " + App.Number("toque", 1)));
        Assert.Equal(3, Assert.Single(await App.Storage.GetItemUserRating(user.ID, evento.ID)).Rate);

        // The next attendee on this phone, with no rating on the server, gets a rating of their own.
        var next = await App.SignInNew();
        await App.Do("tab 2");
        await App.Tap("Panel de innovación");
        await App.Do("tap " + App.Number("toque", 2));
        await App.Do("answer Si");
        // The second user gets a row of their own with 2, while the first user's 3 is left
        // unchanged.
        Assert.Equal(2, Assert.Single(await App.Storage.GetItemUserRating(next.ID, evento.ID)).Rate);
        Assert.Equal(3, Assert.Single(await App.Storage.GetItemUserRating(user.ID, evento.ID)).Rate);
    }

    [Fact]
    public async Task MessagesShowTodaysForGeneralTheTokenAndTheRoleNewestFirst()
    {
        await App.SignIn("ASIST01");
        var text = await App.Do("tab 3");
        // IndexOf returns -1 for a missing title; ascending positions mean the titles appear in
        // this listed order.
        var order = new[] { "Asistentes", "Tu gafete", "Bienvenidos" }.Select(title => text.IndexOf("› " + title)).ToList();
        Assert.DoesNotContain(-1, order);
        Assert.Equal(order.OrderBy(i => i), order);
        // Splitting on '›' yields one more piece than there are markers, so subtracting 1 counts
        // the messages: exactly three.
        Assert.Equal(3, text.Split('›').Length - 1);
    }

    [Fact]
    public async Task PhotosOpenAnAlbumsMediaInAPopupToDownloadAndShare()
    {
        await App.SignInNew();
        await App.Do("tab 4");
        await App.Tap("Inauguración");
        // Going back and reopening checks that the album still opens after it has been left once.
        await App.Do("back");
        await App.Tap("Inauguración");
        await App.Tap(".png · ");
        // The popup's preview is 400×300; full screen below shows the 1000×1000 image.
        Assert.Matches(@"imagen: \S+\.png 400×300", App.Text);
        Assert.Contains(".png 1000×1000", await App.Tap("Pantalla completa"));
        await App.Tap("Descargar");
        Assert.Contains("!! Descarga completada", await App.Do("answer Si"));
        // The download lands somewhere under the stub phone's sdcard/Pictures folder, so the
        // search is recursive.
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(Stubs.Phone.DataFolder, "sdcard", "Pictures"), "*.png", SearchOption.AllDirectories));
        // Answering "Cerrar" dismisses the completion alert.
        Assert.DoesNotContain("!! Descarga completada", await App.Do("answer Cerrar"));
        await App.Tap("Compartir");
        Assert.Contains(App.Shown, line => line.StartsWith("Compartir"));
        Assert.DoesNotContain("Pantalla completa", await App.Tap("Regresar"));
    }

    [Fact]
    public async Task UploadSendsThePickedPhotoAsProposedMedia()
    {
        var user = await App.SignInNew();
        await App.Do("tab 4");
        var photo = Path.Combine(Stubs.Phone.DataFolder, "foto.jpg");
        // The three bytes are arbitrary: only the stored row's type is checked, not the content.
        System.IO.File.WriteAllBytes(photo, new byte[] { 9, 8, 7 });
        await App.Do("photo " + photo);
        // With no file chosen yet, the upload asks for a file type; answering "Imagen" sends the
        // picked photo.
        Assert.Contains("!! Selecciona un archivo.", await App.Tap("Subir foto"));
        Assert.Contains("!! Info: Se ha subido el archivo", await App.Do("answer Imagen"));
        var rows = await App.Storage.GetAll<ParseStorageTests.ProposedMediaRow>(filters: new Dictionary<string, object> { { "UserId", user.ID } });
        Assert.Equal("photo", Assert.Single(rows).Type);
    }

    [Fact]
    public async Task MaterialsListRefreshAndOpenAFile()
    {
        await App.SignInNew();
        await App.Do("tab 5");
        await App.Do("refresh " + App.Number("lista"));
        await App.Tap("Programa");
        // Opening a material produces an "Abrir:" line pointing at the server's files path.
        Assert.Contains(App.Shown, line => line.StartsWith("Abrir: http://127.0.0.1:1337/parse/files/"));
    }

    [Fact]
    public async Task CommentsTabRefusesAnEmptyCommentAndSavesItsSubject()
    {
        var user = await App.SignInNew();
        await App.Do("tab 6");
        Assert.Contains("!! Info: ¡No puede dejar el campo vacio!", await App.Tap("Enviar"));
        await App.Do("answer OK");
        await App.Do($"pick {App.Number("elegir")} 1");
        await App.Do($"type {App.Number("texto")} Falta café");
        Assert.Contains("¡Gracias por participar!", await App.Tap("Enviar"));
        // Comments are filtered on UserId holding the user's token, not the ID used for attendance
        // and ratings.
        var saved = await App.Storage.GetAll<Comment>(filters: new Dictionary<string, object> { { "UserId", user.Token } });
        // Picking option 1 gives the subject "Otro"; comparing as a tuple checks subject and text
        // together.
        Assert.Equal(("Otro", "Falta café"), (Assert.Single(saved).Subject, saved[0].Content));
    }
}
