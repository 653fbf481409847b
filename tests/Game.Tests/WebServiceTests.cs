/*
 * Tests CWebServiceResult and the shared reply handling of CWebService. Results are built directly
 * from JSON text and an error string, and their properties are checked. Replies are fed through
 * the private static _OnResponse by reflection with the path "game/player", recording what reaches
 * the caller and what is raised on the static eventHandler. The handler and the stored required
 * version belong to the whole process, so the test detaches its handler and lowers the version
 * again in finally.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using WebService;
using Xunit;

[Collection("Engine")]
public class WebServiceTests
{
    [Fact]
    public void A_reply_tells_its_result_code_and_content_and_a_failed_request_its_kind_of_failure()
    {
        // Error 3 is a result code rather than a failed request, so IsError stays false. The
        // string "17" in error_id is read as ContentID 17.
        CWebServiceResult reply = new CWebServiceResult("{\"error\":3,\"error_id\":\"17\"}", string.Empty);
        Assert.False(reply.IsError);
        Assert.Equal(3, reply.ResultCode);
        Assert.Equal(17, reply.ContentID);

        // An empty body with the error "Timeout" counts as an error of the timeout kind, not a
        // missing host, and its ResultCode is 0.
        CWebServiceResult timeout = new CWebServiceResult(string.Empty, "Timeout");
        Assert.True(timeout.IsError);
        Assert.True(timeout.IsTimeoutOrNoConnection);
        Assert.False(timeout.IsNoHost);
        Assert.Equal(0, timeout.ResultCode);

        Assert.True(new CWebServiceResult(null, "Disconnected from internet").IsTimeoutOrNoConnection);
        Assert.True(new CWebServiceResult(null, "connect failed: ENETUNREACH").IsENETUNREACH);
    }

    // The handling of every reply (Request hands each reply to it).
    private static void Respond(string json, Action<CWebServiceResult> callback)
    {
        // The method is static, so the target is null. Its arguments are the reply, the path and
        // the callback.
        typeof(CWebService).GetMethod("_OnResponse", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { new CWebServiceResult(json, string.Empty), "game/player", callback });
    }

    [Fact]
    public void Auth_failure_and_a_newer_required_version_raise_events_instead_of_answering_the_caller()
    {
        List<string> events = new List<string>();
        List<CWebServiceResult> answers = new List<CWebServiceResult>();
        CWebService.EventHandler handler = (e, url, o) => events.Add(e + " " + url + " " + o);
        CWebService.eventHandler += handler;
        try
        {
            // A plain reply reaches the caller. AuthFail raises an event instead. A required
            // version of 1.0.0 is not newer, so it reaches the caller and CheckVersion stays true.
            Respond("{\"error\":0}", answers.Add);
            Respond("{\"AuthFail\":\"true\"}", answers.Add);
            Respond("{\"VersionRequired\":\"1.0.0\"}", answers.Add);
            Assert.True(CWebService.CheckVersion(false));

            // A newer required version raises an event carrying the update URL, is stored in
            // versionRequired, and makes CheckVersion false.
            Respond("{\"VersionRequired\":\"1.0.10\",\"UpdateUrl\":\"http://store/\"}", answers.Add);
            Assert.False(CWebService.CheckVersion(false));
            Assert.Equal("1.0.10", CWebService.versionRequired);
            Respond("{\"VersionRequired\":\"not a version\"}", answers.Add);

            // A required version that is not newer, or no version at all, still answers the caller.
            Assert.Equal(new[] { "{\"error\":0}", "{\"VersionRequired\":\"1.0.0\"}", "{\"VersionRequired\":\"not a version\"}" },
                answers.ConvertAll(a => a.jsonValue.ToString()));
            Assert.Equal(new[] { "AuthFail game/player AuthFail", "VersionRequired game/player http://store/" }, events);
        }
        finally
        {
            CWebService.eventHandler -= handler;
            // Lowers the stored required version so it does not affect later tests. There is no
            // caller to answer, so the callback is null.
            Respond("{\"VersionRequired\":\"0.0.1\"}", null);
        }
    }
}
