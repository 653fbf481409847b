/*
 * Static web helpers: an in-memory cookie jar keyed by URL host, query string parsing and
 * building, cookie-to-JSON conversion and a reachability check.
 */
using System;
using System.Net;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

namespace Web
{

	public class Utils
	{
		public Utils()
		{

		}

		//Cookies
		private static Dictionary<string, CookieCollection> m_mapCookies = new Dictionary<string, CookieCollection>(); 

		public static void ClearCookies()
		{
			m_mapCookies.Clear();
		}

		/// <summary>
		/// Keys on Uri.Host, so every path and scheme of one host shares cookies. A relative or
		/// malformed URL makes the Uri constructor throw.
		/// </summary>
		public static CookieCollection GetCookies( string url )
		{
			string domain = new System.Uri(url).Host;

			if( m_mapCookies.ContainsKey( domain ) )
			{
				return m_mapCookies[ domain ];
			}
			return null;
		}

		/// <summary>
		/// Joins name=value pairs with "; ", e.g. "sid=1; lang=en". Returns an empty string when
		/// the host has no cookies.
		/// </summary>
		public static string GetCookieHeader( string url )
		{
			CookieCollection cookies = GetCookies(url);
			if( cookies != null )
			{
				var arr = new List<string>();
				// Build a string containing all the cookies
				foreach (Cookie cook in cookies)
				{
					arr.Add( string.Format( "{0}={1}", cook.Name, cook.Value) );
				}
				return string.Join( "; ", arr.ToArray() );
			}
			return string.Empty;
		}

		/// <summary>
		/// These methods handle cookies.
		/// </summary>
		public static void SetCookies( string url, CookieCollection cookie )
		{
			// Null is ignored. The first collection for a host is stored as given, and later ones
			// are added into it.
			if( cookie != null )
			{
				string domain = new System.Uri(url).Host;
				if( m_mapCookies.ContainsKey( domain ) )
				{
					m_mapCookies[ domain ].Add( cookie );
				}
				else
				{
					m_mapCookies[ domain ] = cookie;
				}
			}
		}
		public static void DelCookies( string url )
		{
			string domain = new System.Uri(url).Host;
			m_mapCookies.Remove( domain );
		}
		/// <summary>
		/// Convert CookieCollection to JSON string.
		/// </summary>
		public static string CookesToJson( CookieCollection cookies )
		{
			var data = new Dictionary<string, string>();
			foreach( Cookie cook in cookies )
			{
				// Values are unescaped, and a duplicate name keeps its last value.
				data[cook.Name] = UnityEngine.WWW.UnEscapeURL( cook.Value );
			}
			return Json.Serialize( data );
		}

		public static bool IsConnectedToInternet
		{
			get
			{
				return Application.internetReachability != NetworkReachability.NotReachable;
			}
		}

		public static Dictionary<string, string> ParseUrlQueryString( string url )
		{
			var collection = new Dictionary<string,string>();
			try
			{
				string query = new Uri(url).Query;
				// Pairs without exactly one '=' are dropped, e.g. "a=b=c". Values stay escaped,
				// and a repeated name keeps its last value. A URL the Uri constructor rejects is
				// logged and gives an empty map.
				foreach( var pair in query.TrimStart(new char[]{'?'}).Split(new char[]{'&'}))
				{
					string[] nameValue = pair.Split(new char[]{'='});
					if( nameValue.Length == 2 )
					{
						collection[nameValue[0]] = nameValue[1];
					}
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
			}
			return collection;
		}
		public static string GetUrlQueryValue( string url, string key )
		{
			var collection = ParseUrlQueryString(url);
			return collection.ContainsKey(key) ? collection[key] : string.Empty;
		}

		/// <summary>
		/// Build post data.
		/// </summary>
		public static string BuildQueryString( Dictionary<string,object> data )
		{
			if( data.Count == 0 )
				return string.Empty;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			int i = 0;
            string val;
			foreach( var item in data )
			{
                val = (item.Value is string) ? item.Value as string : item.Value.ToString();
				// Only values are escaped, and '&' follows every entry but the last, e.g. {a:1,
				// b:2} gives "a=1&b=2".
				sb.AppendFormat( ++i < data.Count ? "{0}={1}&" : "{0}={1}", item.Key, WWW.EscapeURL(val) );
			}
			return sb.ToString();
		}

	}

}
