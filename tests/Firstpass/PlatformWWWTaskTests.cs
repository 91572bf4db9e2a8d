/*
 * Drives PlatformWWWTask against a LocalHttp server whose handler decides each response. The first
 * test starts two fetches of a URL that redirects and holds the handler until a scene load has
 * happened. It also adds a direct fetch of the redirect's target, then expects all three callbacks
 * to get the target's text and the old URL to be out of the task list. The second test checks that
 * a 400 reply reaches the error callback.
 */
using System.Threading;
using UnityEngine;
using Xunit;

public class PlatformWWWTaskTests : EngineTest
{
    [Fact]
    public void FetchesFollowingARedirect_AndCallsEveryWaitingCallback()
    {
        ManualResetEventSlim asked = new ManualResetEventSlim(), loaded = new ManualResetEventSlim();
        using (LocalHttp http = new LocalHttp((req, resp) =>
        {
            if (req.Url.AbsolutePath == "/old")
            {
                resp.StatusCode = 302;
                resp.RedirectLocation = req.Url.GetLeftPart(System.UriPartial.Authority) + "/new";
                return "";
            }
            asked.Set();
            // Holding the reply until loaded is set keeps the requests in flight across the
            // LoadLevel call; Wait gives up after 3000 ms.
            loaded.Wait(3000);
            return "answer from " + req.Url.AbsolutePath;
        }))
        {
            string first = null, second = null, third = null;
            PlatformWWWTask.StartWWWTask(http.Url + "old", null, w => first = w.text, e => first = "error " + e);
            PlatformWWWTask.StartWWWTask(http.Url + "old", null, w => second = w.text, e => second = "error " + e);
            // A scene is loaded while the redirected request is in flight.
            Assert.True(Engine.RunUntil(() => asked.IsSet, 3000));
            // The redirect's target is asked for directly while it is in flight.
            PlatformWWWTask.StartWWWTask(http.Url + "new", null, w => third = w.text, e => third = "error " + e);
            Application.LoadLevel("Main");
            loaded.Set();

            Assert.True(Engine.RunUntil(() => first != null && second != null && third != null, 3000));
            Assert.Equal("answer from /new", first);
            Assert.Equal("answer from /new", second);
            Assert.Equal("answer from /new", third);
            Assert.False(PlatformWWWTask.IsInTask(http.Url + "old"));
        }
    }

    [Fact]
    public void AnHttpErrorReachesTheErrorCallback()
    {
        using (LocalHttp http = new LocalHttp((req, resp) => { resp.StatusCode = 400; return "bad"; }))
        {
            string error = null;
            PlatformWWWTask.StartWWWTask(http.Url + "x", new WWWForm(), w => error = "finished", e => error = e);

            Assert.True(Engine.RunUntil(() => error != null, 3000));
            // The error text handed to the callback begins with the status code.
            Assert.StartsWith("400", error);
        }
    }
}
