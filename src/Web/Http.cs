/*
 * Entry point for HTTP requests. The static Request overloads create the chosen BaseHttp subclass,
 * copy the arguments and extra headers onto it and call its Request. As a CDaemon component, Http
 * also prepares the web page for BrowserHttp by loading jQuery when it is absent. It also receives
 * the page's replies through OnRecvBrowserMsg.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Web
{
	/************************************** Http Handler **************************************/
	public class Http : CDaemon<Http>
	{
	    private void Awake()
	    {
            // BrowserHttp's script calls $.ajax, so a script tag for jQuery is added only when the
            // page lacks it.
            if( Application.isWebPlayer )
            {
                Application.ExternalEval( @"
					if( typeof jQuery === 'undefined' ) {
						var script = document.createElement( 'script' );
						script.setAttribute( 'type', 'text/javascript' );
						script.setAttribute( 'src', 'http://ajax.googleapis.com/ajax/libs/jquery/1.9.1/jquery.min.js' );
						document.getElementsByTagName('head')[0].appendChild(script);
					}
				" );
            }
	    }

#region Static method

        public static void Request< T >( string method, string url, Dictionary<string,string> data, string userAgent, bool async, Action<BaseHttp> callback, object[] userData, params object[] options ) where T : BaseHttp, new()
        {
            var postData = new Dictionary<string,object>();
            // Copies string values into an object dictionary so both overloads share one path.
            foreach(var pair in data)
            {
                postData.Add( pair.Key, pair.Value );
            }

            Request<T>( method, url, postData, userAgent, async, callback, userData, options );
        }

        public static void Request< T >( string method, string url, Dictionary<string,object> data, string userAgent, bool async, Action<BaseHttp> callback, object[] userData, params object[] options ) where T : BaseHttp, new()
        {
            Request( typeof( T ), method, url, data, userAgent, async, callback, userData, options);
        }

        public static void Request( Type impl, string method, string url, Dictionary< string, object > data, string userAgent, bool async, Action< BaseHttp > callback, object[] userData, params object[] options )
        {
            // impl must derive from BaseHttp and have a public parameterless constructor.
            // Otherwise CreateInstance throws or http ends up null.
            var http         = Activator.CreateInstance( impl ) as BaseHttp;
            http.url         = url;
            http.data        = data;
            http.method      = method;
            http.userAgent   = userAgent;
            http.async       = async;
            http.userData    = userData;
            http.callback    = callback;

            if( options != null )
            {
                foreach(var option in options)
                {
                    // Only WebHeaderCollection options are used here and other option types are
                    // ignored. Their entries overwrite same-named headers, including the
                    // Content-Type default and the User-Agent set above.
                    if( option is System.Net.WebHeaderCollection )
                    {
                        System.Net.WebHeaderCollection headers = option as System.Net.WebHeaderCollection;
                        for( int i = 0; i < headers.Count; i++ )
                        {
                            http.headers[ headers.GetKey( i ) ] = headers.Get( i );
                        }
                    }
                }
            }

            // Control returns right after this call in async mode; in sync mode the callback has
            // already run.
            http.Request();
        }
#endregion

        /// <summary>
        /// Target of the page script's SendMessage. It forwards to the static handler that matches
        /// the reply to its pending request.
        /// </summary>
        private void OnRecvBrowserMsg( string msg )
        {
            BrowserHttp.OnRecvBrowserMsg( msg );
        }
	}
}
