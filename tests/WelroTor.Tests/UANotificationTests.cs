/*
 * Checks that UANotification.SendNotification posts to the push endpoint with Basic authorization,
 * a named_user audience and the alert text. It returns true on 202 and false on 401. A local
 * HttpListener stands in for the server, and Constants.UrbanApi is pointed at it. The assembly
 * attribute turns off parallel runs for every test here, since tests change static settings such
 * as this one and share App.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WelroTor;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class UANotificationTests
{
    [Fact]
    public async Task SendsOneNamedUserWithBasicAuthorizationAndFailsOnAnErrorStatus()
    {
        using var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:18338/");
        listener.Start();
        Constants.UrbanApi = "http://127.0.0.1:18338/";

        // The task is kept unawaited: its response only comes once the listener below has accepted
        // and answered the request.
        var sent = UANotification.Instance.SendNotification("ASIST01", "Evalúa la charla");
        var context = await listener.GetContextAsync();
        var body = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
        // The status must be set before Close, which sends the response back to the waiting call.
        context.Response.StatusCode = 202;
        context.Response.Close();

        Assert.True(await sent);
        Assert.Equal("/api/push", context.Request.Url.AbsolutePath);
        Assert.Equal("Basic " + Constants.UAKey, context.Request.Headers["Authorization"]);
        Assert.Equal("ASIST01", (string)body["audience"]["named_user"]);
        Assert.Equal("Evalúa la charla", (string)body["notification"]["alert"]);

        sent = UANotification.Instance.SendNotification("ASIST01", "otro");
        context = await listener.GetContextAsync();
        context.Response.StatusCode = 401;
        context.Response.Close();
        // An error status makes the call return false rather than throw.
        Assert.False(await sent);
    }
}
