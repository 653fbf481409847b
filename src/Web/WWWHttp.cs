/*
 * Performs a request with Unity's WWW class. Request attaches stored cookies, builds a form body
 * for POST or a query string otherwise, and arms the timeout. It then either runs a coroutine on
 * Http.Instance or waits in place. OnResponse copies status, headers and the body or error from
 * the finished WWW, stores any Set-Cookie values through Utils, and always ends with OnCompleted.
 */
using UnityEngine;
using System;
using System.Threading;
using MiniJSON;
using System.Collections;
using System.Net;
using System.Collections.Generic;

namespace Web
{
    /************************************** WWW Http **************************************/
    public class WWWHttp : BaseHttp
    {
        public WWWHttp() {}

        public override void Request()
        {         
            string cookieHeader = Utils.GetCookieHeader( url );
            // Only a non-empty cookie string becomes a Cookie header.
            if( cookieHeader != string.Empty ) headers[ "Cookie" ] = cookieHeader;

            WWW www = null;
            if( method == "POST" )
            {
                var form = new WWWForm();
                foreach(var obj in data)
                {
                    // Only string and byte[] values are sent; values of other types are left out
                    // of the form.
                    if( obj.Value is string ) form.AddField( obj.Key, obj.Value as string );
                    else if( obj.Value is byte[] ) form.AddBinaryData( obj.Key, obj.Value as byte[] );
                }

                var requestHeaders = new Hashtable( headers );
                // Form headers override the ones set here, so the form's own Content-Type replaces
                // the default.
                foreach( var key in form.headers.Keys ) requestHeaders[ key ] = form.headers[ key ];
                www = new WWW( url, form.data, requestHeaders );
            }
            else
            {
                if( data.Count > 0 )
                {
                    string queryString = Utils.BuildQueryString( data );
                    // The url field itself is rewritten, so later cookie storage sees the full
                    // query URL. For example, "/a?x=1" with {y:2} becomes "/a?x=1&y=2".
                    url = url + ( url.Contains( "?" ) ? "&" : "?" ) + queryString;
                }

                www = new WWW( url, null, new Hashtable( headers ) );
            }

            // On timeout the WWW is disposed and exception is set. OnResponse then rethrows it
            // into its catch, so the callback sees a TimeoutException.
            Timeout( ( object state ) =>{
                www.Dispose();
                exception = new TimeoutException( "Web request timed out" );
            } );

            if( async )
            {
                Http.Instance.StartCoroutine( Send( www ) );
            }
            else
            {
                // In sync mode this spins until the request finishes or the timeout sets
                // exception.
                while( exception == null && !www.isDone ) {}
                OnResponse( www );
            }
        }

        IEnumerator Send( WWW www )
        {
            // Yielding a WWW resumes the coroutine once the download is done.
            yield return www;
            OnResponse( www );
        }

        protected override void OnResponse( params object[] objects )
        {
            try
            {
                if( exception != null ) throw exception;
                var www     = objects[ 0 ] as WWW;

                // Replaces this object's dictionary with the WWW's own header map.
                responseHeaders = www.responseHeaders;

                string strStatusCode = string.Empty;
                responseHeaders.TryGetValue( "STATUS", out strStatusCode );
                int iStatusCode = -1;
                if( int.TryParse( strStatusCode, out iStatusCode ) ) throw new Exception( "Bad Status Code, server probably dropped the connection." );
                statusCode = iStatusCode;

                // On error the body is empty and message holds the WWW error text; otherwise the
                // raw bytes become the body.
                if( !string.IsNullOrEmpty( www.error ) )
                {
                    ResponseText = string.Empty;
                    exception = new Exception( www.error );
                    message = www.error;
                }
                else
                {
                    ResponseBytes = www.bytes;
                    message = string.Empty;
                }

                if( responseHeaders.ContainsKey( "SET-COOKIE" ) )
                {
                    var container = new CookieContainer();
                    var uri       = new Uri( url );
                    // CookieContainer parses the Set-Cookie value against the request URI before
                    // the cookies are stored for this url.
                    container.SetCookies( uri, responseHeaders[ "SET-COOKIE" ] );
                    Utils.SetCookies( url, container.GetCookies( uri ) );
                }
            }
            catch( Exception e )
            {
                // Any failure here is recorded rather than thrown, so OnCompleted still runs and
                // the callback always fires.
                exception = e;
                message = e.Message;
            }

            OnCompleted();
        }
    }
}
