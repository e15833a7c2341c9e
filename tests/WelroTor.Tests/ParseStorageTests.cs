/*
 * Each test calls ParseStorage against the live server and keeps its rows apart with the run Guid
 * in names, tokens and hosted event ids, so rows left by earlier runs never match. Some tests also
 * start the app, so they can compare with the phone's local event database through App.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using WelroTor;
using WelroTor.Model;

// Against the Parse Server that server/start.sh starts, with the demo seed loaded.
public class ParseStorageTests
{
    readonly ParseStorage storage = new ParseStorage();
    /// <summary>
    /// xUnit makes a new instance for every test, so each test gets its own run value.
    /// </summary>
    readonly string run = Guid.NewGuid().ToString("N");

    [Fact]
    public async Task TokenLookupGivesTheUserAndItsHostedEvent()
    {
        var user = Assert.Single(await storage.GetUserToken("ASIST01"));
        Assert.Equal("asistente", user.Role);
        Assert.False(user.Admin);
        Assert.False(string.IsNullOrEmpty(user.ID));
        var hostedEvent = await storage.GetHostedEvent(user.HostedEventId);
        Assert.True(hostedEvent.CanRegister);
        Assert.Equal(user.HostedEventId, hostedEvent.Id);
        // An unknown token gives an empty list, while an unknown hosted event gives null.
        Assert.Empty(await storage.GetUserToken("NO-EXISTE"));
        Assert.Null(await storage.GetHostedEvent("noexiste"));
    }

    [Fact]
    public async Task RefreshedEventsAreTheHostedEventsAndStayOnThePhone()
    {
        await App.Start();
        var hosted = (await storage.GetUserToken("ASIST01"))[0].HostedEventId;
        var events = await storage.RefreshDataAsync(hosted);
        Assert.NotEmpty(events);
        // Every refreshed event belongs to the hosted event and is stored on the phone under the
        // same ID and name.
        Assert.All(events, e => Assert.Equal((hosted, e.Name), (e.HostedEventId, WelroTor.WelroTor.EventDatabase.GetFirst<Event>(l => l.ID == e.ID)?.Name)));
        var gone = new Event { Name = "Cancelado " + run, HostedEventId = hosted };
        gone.ID = await storage.Save(gone);
        await storage.RefreshDataAsync(hosted);
        Assert.NotNull(App.EventByName(gone.Name));
        await storage.DeleteTodoItemAsync(gone);
        // Once deleted on the server, the event leaves the next refresh's result and the phone's
        // copy too, so the count returns to the original.
        Assert.Equal(events.Count, (await storage.RefreshDataAsync(hosted)).Count);
        Assert.Null(App.EventByName(gone.Name));
    }

    [Fact]
    public async Task RatingIsCreatedThenUpdatedUnderItsId()
    {
        var rating = new ItemUserRating { ItemId = "item" + run, UserID = "user" + run, Rate = 2, Rated = true };
        rating.ID = await storage.SaveEventUserRating(rating);
        Assert.False(string.IsNullOrEmpty(rating.ID));
        rating.Rate = 5;
        // A second save with the ID set updates the same row and returns that ID.
        Assert.Equal(rating.ID, await storage.SaveEventUserRating(rating));
        var stored = Assert.Single(await storage.GetItemUserRating("user" + run, "item" + run));
        Assert.Equal((rating.ID, 5), (stored.ID, stored.Rate));
        Assert.Single(await storage.GetUserRatings("user" + run));
    }

    [Fact]
    public async Task RateCountsTotalsAndUsersLeftCountOnlyTheHostedEventsUsers()
    {
        var evento = new Event { Name = "Charla " + run, HostedEventId = run, EnableStars = true };
        evento.ID = await storage.Save(evento);
        var users = new List<string>();
        foreach (var name in new[] { "Ana", "Beto", "Caro", "Dani" })
            users.Add(await storage.Save(new UserToken { Name = name, Token = name + run, HostedEventId = run }));
        // Ana and Beto give 4, Caro gives -1 and an outsider gives 1. The buckets come out
        // [0,0,0,2,0], with index stars minus one. Caro's -1 fills no bucket and the outsider is
        // not counted, so 2 of the event's 4 users rated. Only Dani, who gave nothing, is left.
        foreach (var (user, rate) in new[] { (users[0], 4), (users[1], 4), (users[2], -1), ("ajeno" + run, 1) })
            await storage.SaveEventUserRating(new ItemUserRating { ItemId = evento.ID, UserID = user, Rate = rate, Rated = true });

        var counts = await storage.GetEventRateCount(evento);
        Assert.Equal(new[] { 0, 0, 0, 2, 0 }, counts.Rates.Select(r => r.Count));
        Assert.Equal((2, 4), (counts.TotalRates.TotalRates, counts.TotalRates.TotalUsers));
        Assert.Equal("Dani", Assert.Single(await storage.GetUsersLeftForRating(evento.ID)).Name);
    }

    [Fact]
    public async Task PhotosComeAsAPageOf15ThenTheRest()
    {
        var total = (await storage.GetAll<Pictures>()).Count;
        Assert.True(total > 15);
        // The first page holds 15 photos. Asking from 15 with true gives all the rest, each with
        // an http URL.
        Assert.Equal(15, (await storage.GetMedia(0, false)).Count);
        var rest = await storage.GetMedia(15, true);
        Assert.Equal(total - 15, rest.Count);
        Assert.All(rest, photo => Assert.StartsWith("http", photo.Url));
    }

    [Fact]
    public async Task UploadedPhotoIsSavedWithItsFile()
    {
        var bytes = new byte[] { 1, 2, 3, 4 };
        // savePhoto returns the new row's id. The uploaded bytes must come back from the URL
        // stored in Media.
        var id = await storage.savePhoto(new ProposedMedia { Media = bytes, FileName = "foto.jpg", Type = "image", UserId = "user" + run, HostedEventId = run });
        var row = Assert.Single(await storage.GetAll<ProposedMediaRow>(filters: new Dictionary<string, object> { { "UserId", "user" + run } }));
        Assert.Equal((id, "image", run), (row.Id, row.Type, row.HostedEventId));
        Assert.Equal(bytes, await new HttpClient().GetByteArrayAsync(row.Media));
    }

    /// <summary>
    /// Reads ProposedMedia rows with Media as the file's URL text rather than the bytes.
    /// </summary>
    [ParseClass(Name = "ProposedMedia")]
    public class ProposedMediaRow
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string HostedEventId { get; set; }
        public string Media { get; set; }
    }

    [Fact]
    public async Task ConfigurationGivesWholeNumbersAsIntAndTheStartDateAsText()
    {
        var values = await storage.GetConfigurationData();
        // Whole numbers arrive as int, not as long or double, and the start date stays a string.
        Assert.IsType<int>(values[Constants.ratingsConfigKey]);
        Assert.IsType<string>(values[Constants.startDateConfigKey]);
    }

    [Fact]
    public async Task GetAllNarrowsToTheHostedEventAndTheFilters()
    {
        // Two rows belong to the run's hosted event and one to another, and two of the three have
        // user "a".
        foreach (var (user, hosted) in new[] { ("a", run), ("b", run), ("a", "otro" + run) })
            await storage.Save(new Attendance { UserId = user + run, TodoItemId = "x", HostedEventId = hosted, AttendanceDate = DateTime.Now });
        var found = Assert.Single(await storage.GetAll<Attendance>(10, run, new Dictionary<string, object> { { "UserId", "a" + run } }));
        Assert.Equal(("a" + run, run), (found.UserId, found.HostedEventId));
        // With 1 as the first argument only one of the run's two rows comes back.
        Assert.Single(await storage.GetAll<Attendance>(1, run));
    }

    [Fact]
    public async Task AFailedRequestGivesNull()
    {
        var url = Constants.ApplicationURL;
        Constants.ApplicationURL = "http://127.0.0.1:9/parse/";
        // The storage keeps the address it was made with, so it still points at the closed port
        // after the URL is restored.
        var down = new ParseStorage();
        Constants.ApplicationURL = url;
        Assert.Null(await down.Save(new Comment { Content = "x" }));
        Assert.Null(await down.GetAll<Comment>());
        // A failed save or query gives null, while failed configuration gives an empty set.
        Assert.Empty(await down.GetConfigurationData());
        // Updating a row id the server does not have fails too, so the save gives null.
        Assert.Null(await storage.Save(new Comment { Id = "noexiste", Content = "x" }));
    }
}
