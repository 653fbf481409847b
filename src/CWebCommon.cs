/*
 * Static helpers for web requests. They keep an in-memory cookie store keyed by URL authority,
 * parse and build query strings, turn cookies into JSON and check reachability. GetCookies and
 * GetCookieHeader read the cookie store, SetCookies fills it, and all three share one static
 * dictionary. That dictionary lives until ClearCookies empties it or DelCookies drops one
 * authority.
 */
using System;
using System.Collections.Generic;
using System.Net;
using MiniJSON;
using UnityEngine;

public class CWebCommon
{
    /// <summary>
    /// The key is Uri.Authority, which is the host plus the port when the port is not the scheme
    /// default. Different paths on one host share cookies, while another port gets its own entry.
    /// </summary>
    static Dictionary<string, CookieCollection> m_mapCookies = new Dictionary<string, CookieCollection>();

    /// <summary>
    /// 清空 cookies
    /// </summary>
    public static void ClearCookies() { m_mapCookies.Clear(); }

    /// <summary>
    /// 取 url 的 cookies
    /// </summary>
    public static CookieCollection GetCookies( string url )
    {
        // new Uri throws on a relative or malformed url, and nothing here catches it.
        string sAuth = new Uri( url ).Authority;
        if( m_mapCookies.ContainsKey( sAuth ) )
        {
            return m_mapCookies[ sAuth ];
        }
        // Returns null, not an empty collection, when nothing was stored for this authority, so
        // callers must check.
        return null;
    }

    /// <summary>
    /// 取 url 的 cookies header
    /// </summary>
    public static string GetCookieHeader( string url )
    {
        CookieCollection cookies = GetCookies( url );
        if( cookies != null )
        {
            var l = new List<string>();
            foreach( Cookie cookie in cookies )
            {
                l.Add( string.Format( "{0}={1}", cookie.Name, cookie.Value ) );
            }
            // Produces a Cookie header value such as "a=1; b=2". Only names and values are sent,
            // with no path or expiry attributes.
            return string.Join( "; ", l.ToArray() );
        }
        return string.Empty; 
    }

    /// <summary>
    /// 設定 url 的 cookies
    /// </summary>
    public static void SetCookies( string url, CookieCollection cookie )
    {
        if( cookie != null )
        {
            string sAuth = new Uri( url ).Authority;
            if( m_mapCookies.ContainsKey( sAuth ) )
            {
                // Later calls merge into the collection already stored. The first call stores the
                // passed collection object itself, so these merges change that same object.
                m_mapCookies[ sAuth ].Add( cookie );
            }
            else
            {
                m_mapCookies[ sAuth ] = cookie;
            }
        }
    }

    /// <summary>
    /// 刪除 url 的 cookies
    /// </summary>
    public static void DelCookies( string url ){m_mapCookies.Remove( new Uri( url ).Authority );}

    /// <summary>
    /// 效能堪慮
    /// </summary>
    public static string CookesToJson( CookieCollection cookies )
    {
        var l = new Dictionary<string, string>();
        foreach( Cookie cookie in cookies )
        {
            // Values are URL-unescaped before serializing, and a repeated cookie name keeps the
            // last value.
            l[ cookie.Name ] = WWW.UnEscapeURL( cookie.Value );
        }
        return Json.Serialize( l );
    }

    public static bool IsConnectedToInternet
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    public static Dictionary<string, string> ParseUrlQueryString( string url )
    {
        var retval = new Dictionary<string, string>();
        try
        {
            // Values are not unescaped. For "?a=1&b&c=x=y" only {a: "1"} is kept, because a pair
            // must split into exactly two parts.
            var keys = new Uri( url ).Query.TrimStart( '?' ).Split( '&' );
            foreach( var key in keys )
            {
                var p = key.Split( '=' );
                if( p.Length == 2 ) retval[ p[ 0 ] ] = p[ 1 ];
            }
        }
        catch( Exception e )
        {
            // A bad url is only logged, and whatever was collected so far (usually an empty
            // dictionary) is returned.
            Debug.Log( e.Message );
        }

        return retval;
    }

    public static string GetUrlQueryValue( string url, string key )
    {
        var obj = ParseUrlQueryString( url );
        return obj.ContainsKey( key ) ? obj[ key ] : string.Empty;
    }

    /// <summary>
    /// 建立 URL Form data 字串 ( Base64 特別字元 EscapeURL )
    /// </summary>
    public static string BuildQueryString( Dictionary< string, object > data )
    {
        if( data.Count == 0 )
            return string.Empty;

        System.Text.StringBuilder strQuery = new System.Text.StringBuilder();
        int iCount = 0;
        foreach( var field in data )
        {
            string strData = field.Value is string ? field.Value as string : field.Value.ToString();
            strQuery.AppendFormat( ++iCount == data.Count ?
                                      "{0}={1}" :
                                      "{0}={1}&", field.Key, WWW.EscapeURL( strData ) );
        }

        return strQuery.ToString();
    }
}
