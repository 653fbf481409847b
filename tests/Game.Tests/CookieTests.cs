/*
 * Checks that Utils' cookie store sends cookies back only to the host that set them, and that a
 * later cookie with the same name replaces the earlier one.
 */
using System.Net;
using Web;
using Xunit;

public class CookieTests
{
    [Fact]
    public void Cookies_from_a_reply_go_back_to_the_same_host_and_a_newer_one_replaces_its_namesake()
    {
        // The store outlives a single test, so it is emptied both before and after.
        Utils.ClearCookies();
        CookieCollection first = new CookieCollection();
        first.Add(new Cookie("session", "a", "/", "game.test"));
        first.Add(new Cookie("lang", "en", "/", "game.test"));
        Utils.SetCookies("http://game.test/login", first);

        CookieCollection second = new CookieCollection();
        second.Add(new Cookie("session", "b", "/", "game.test"));
        Utils.SetCookies("http://game.test/player/info", second);

        Assert.Equal("session=b; lang=en", Utils.GetCookieHeader("http://game.test/shop"));
        Assert.Equal(string.Empty, Utils.GetCookieHeader("http://other.test/"));
        Utils.ClearCookies();
    }
}
