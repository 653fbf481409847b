/*
 * Sends the same host-list request through each HTTP implementation type placed in the static
 * CWebService.httpImpType, inside a lobby session, and checks whether the reply mentions HostList;
 * the browser type is expected not to.
 */
using System;
using Xunit;

// Each HTTP implementation that CWebService.httpImpType can pick, against the game-server stand-in.
[Collection("Engine")]
public class HttpImpTests
{
    [Theory]
    [InlineData(typeof(WebProtocol.CHttpImp_WWW), true)]
    [InlineData(typeof(WebProtocol.CHttpImp_HttpWebRequest), true)]
    [InlineData(typeof(WebProtocol.CHttpImp_Browser), false)]
    public void A_request_through_the_implementation_comes_back_but_a_page_script_needs_a_browser(Type imp, bool answered)
    {
        using (HostRun run = HostRun.InLobby())
        {
            Type old = WebService.CWebService.httpImpType;
            WebService.CWebService.httpImpType = imp;
            try
            {
                WebService.CWebServiceResult got = null;
                WebService.CWebService.Request("masterserver/requesthostlist", "{}", null, r => got = r);
                HostRun.RunUntil(() => got != null);
                Assert.Equal(answered, got.jsonValue.Contains("HostList"));
            }
            finally
            {
                // Restored in finally so that a failed assertion cannot leave a changed static
                // type behind for later tests in the Engine collection.
                WebService.CWebService.httpImpType = old;
            }
        }
    }
}
