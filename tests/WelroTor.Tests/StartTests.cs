/*
 * Tests starting the app and signing in. A signed-out start shows the token page. After sign-in,
 * the agenda shows and a restart resumes the stored session; the token is also a push topic, and
 * one recent LoginTrack row exists for it. A future start date, written to the server config over
 * HTTP, leaves only the materials; a finally block moves the date back. Sign-in refuses a wrong
 * token and an offline phone, then saves the good token in Application.Properties.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using WelroTor;
using WelroTor.Model;

// The start and the sign in.
public class StartTests
{
    [Fact]
    public async Task SignedOutShowsTheTokenPageThenAStoredSessionResumesAndEachStartIsTracked()
    {
        Assert.Contains("Bienvenido, favor ingresar token", await App.Start(signedOut: true));
        var user = await App.SignInNew();
        Assert.Contains("1 Agenda*", App.Text);
        // Without signedOut the restart uses the stored session, so the agenda appears without
        // entering a token.
        Assert.Contains("1 Agenda*", await App.Start());
        Assert.Contains(user.Token, CrossFirebasePushNotification.Current.SubscribedTopics);
        var tracks = await App.Storage.GetAll<LoginTrack>(filters: new Dictionary<string, object> { { "Token", user.Token } });
        // After sign-in plus one restart there is exactly one row for this token.
        Assert.Single(tracks);
        // The row's LastLogin must fall within the last minute, so it was written by this run.
        Assert.True(tracks[0].LastLogin > DateTime.Now.AddMinutes(-1));
    }

    [Fact]
    public async Task BeforeTheStartDateOnlyTheMaterialsShowWithoutBack()
    {
        await App.SignInNew();
        await SetStartDate(DateTime.Now.AddDays(1));
        try
        {
            Assert.Contains("Contenido", await App.Start());
            Assert.Contains("Programa", await App.Do("back"));
        }
        finally
        {
            // The date is set one day back even when an assertion fails, so later tests start with
            // the normal tabs.
            await SetStartDate(DateTime.Now.AddDays(-1));
        }
    }

    /// <summary>
    /// Writes the start-date key into the server config with a PUT carrying the application id and
    /// master key headers.
    /// </summary>
    static async Task SetStartDate(DateTime date)
    {
        var client = new HttpClient();
        client.DefaultRequestHeaders.Add("X-Parse-Application-Id", Constants.ApplicationId);
        client.DefaultRequestHeaders.Add("X-Parse-Master-Key", "WelroTorMasterKey");
        // Doubled braces are literal in an interpolated string, giving
        // {"params":{"<key>":"<date>"}} with the date as yyyy-MM-ddTHH:mm:ss.
        var body = $"{{\"params\":{{\"{Constants.startDateConfigKey}\":\"{date:yyyy-MM-ddTHH:mm:ss}\"}}}}";
        (await client.PutAsync(Constants.ApplicationURL + "config", new StringContent(body, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
    }

    [Fact]
    public async Task SignInRefusesAWrongTokenAndAnOfflinePhoneThenStoresTheSession()
    {
        await App.Start(signedOut: true);
        await App.Do($"type {App.Number("campo")} NO-EXISTE");
        Assert.Contains("!! Error: Token Inválido", await App.Tap("INICIAR"));
        await App.Do("answer OK");
        await App.Do("network off");
        Assert.Contains("!! Info: Checkea el internet", await App.Tap("INICIAR"));
        // This dialog's button text is "Ok", unlike the earlier "OK".
        await App.Do("answer Ok");
        await App.Do("network on");
        await App.Do($"type {App.Number("campo")} ASIST01");
        Assert.Contains("1 Agenda*", await App.Tap("INICIAR"));
        // The signed-in token is persisted under the "UserToken" key.
        Assert.Equal("ASIST01", Xamarin.Forms.Application.Current.Properties["UserToken"]);
    }
}
