/*
 * Sends a request through the hosting web page. Request builds a jQuery $.ajax call, runs it with
 * Application.ExternalEval and registers itself under a fresh GUID. The page's completion handler
 * sends a JSON reply back through SendMessage to OnRecvBrowserMsg, which finds the request by that
 * GUID and calls OnResponse. A timer races the reply, and whichever removes the GUID from
 * requestList first completes the request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

namespace Web
{
   /************************************** BrowserHttp **************************************/
    public class BrowserHttp : BaseHttp
    {
        /// <summary>
        /// Pending requests keyed by request ID. It is locked because the timeout callback runs on
        /// another thread.
        /// </summary>
        private static Dictionary<string,BrowserHttp> requestList = new Dictionary<string,BrowserHttp>();

        public override void Request()
        {
            // Outside a web player the request completes at once, with this message as its
            // response text.
            if( !Application.isWebPlayer ) { OnResponse( "Request failed. CHttpImp_Browser only works in browser." ); return; }

            Http.Create();
            string requestID = Guid.NewGuid().ToString();
            lock( requestList ) { requestList.Add( requestID, this ); }
            string _async = async ? "true" : "false";

            // Braces are doubled so string.Format leaves literal braces; placeholders 0 to 6 are
            // filled below.
            string jsCode = @"
				$.ajax({{
					url: {0}, type: '{1}', headers: {2}, data: {3}, async: {4}, timeout: {5},
					complete: function ( xhr ) {{
						u.getUnity().SendMessage( '#Daemon', 'OnRecvBrowserMsg', JSON.stringify({{
							requestID: '{6}',
							status: xhr.status,
							header: xhr.getAllResponseHeaders(),
							text: xhr.responseText
						}}) );
					}}
				}});
			";
            
            // url, headers and data pass through Json.Serialize so they appear as JavaScript
            // literals; method is inserted as is inside quotes.
            jsCode = string.Format( jsCode, Json.Serialize( url ), method, Json.Serialize( headers ), Json.Serialize( data ), _async, timeout, requestID );

            Timeout( ( object state ) => {
                // If the browser reply already removed the ID, the timeout does nothing, so the
                // callback runs only once.
                lock( requestList ) { if( !requestList.Remove( requestID ) ) return; }
                OnResponse( "Timeout" );
            } );

            Application.ExternalEval( jsCode );
        }

        public static void OnRecvBrowserMsg( string msg )
        {
            var jsonValue = new CJsonValue( msg );
            string requestId = jsonValue.Get< string >( "requestID" );
            BrowserHttp request = null;
            lock( requestList )
            {
                if( requestList.TryGetValue( requestId, out request ) )
                {
                    requestList.Remove( requestId );
                }
            }
            if( request != null )
            {
                request.OnResponse( jsonValue );
            }
        }

        protected override void OnResponse( params object[] response )
        {

            if( response[ 0 ] is CJsonValue )
            {
                var jsonValue = response[ 0 ] as CJsonValue;

                this.statusCode = jsonValue.Get< int >( "status" );

                this.ResponseText = jsonValue.Get< string >( "text" );

                string allHeaders = jsonValue.Get< string >( "header" );
                // Splits the raw header block on CRLF and cuts each line at its first ':' into a
                // trimmed name and value. Lines without a colon are skipped, and "Content-Type:
                // text/html" gives "Content-Type" mapped to "text/html".
                string[] headers = allHeaders.Split( new[]{ "\r\n" }, StringSplitOptions.RemoveEmptyEntries );
                foreach(var header in headers )
                {
                    int idxFieldEnd = header.IndexOf( ':' ) + 1;
                    if( idxFieldEnd > 0 )
                    {
                        this.responseHeaders.Add( header.Substring( 0, idxFieldEnd - 1 ).Trim(), header.Substring( idxFieldEnd ).Trim() );
                    }
                }
            }
            else if( response[ 0 ] is string )
            {
                // A string response (a timeout, or not running in a browser) becomes the body
                // text, and status and headers stay unset.
                this.ResponseText = response[ 0 ] as string;
            }

            OnCompleted();
        }
    }
}
