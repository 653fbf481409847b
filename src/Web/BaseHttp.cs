/*
 * Abstract base for a single HTTP request. Callers fill the public fields (url, method, data,
 * headers, timeout, async, callback) and call Request, which a subclass implements. The subclass
 * arms a one-shot timer through Timeout and fills statusCode, message, responseHeaders and the
 * body in its OnResponse. OnResponse finishes with OnCompleted, which stops the timer and hands
 * this object to the callback. ToString dumps request and response for logging.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using MiniJSON;

namespace Web
{
    /************************************** BaseHttp **************************************/
    public abstract class BaseHttp
    {
        // public properties
        public string                       url       = string.Empty;
        /// <summary>
        /// Set by subclasses when the request fails or times out; it stays null on success.
        /// </summary>
        public Exception                    exception = null;
        public object[]                     userData  = null;
        public object[]                     options   = null;
        public Action< BaseHttp >           callback  = null;

        // private properties
        private string                      _method    = "GET";
        /// <summary>
        /// One-shot timer armed by Timeout. Its callback runs on a thread-pool thread, not on the
        /// thread that called Request.
        /// </summary>
        protected System.Threading.Timer    timer      = null;
        private byte[]                      responseBytes;

        // public properties
        public int timeout = 30000;
        /// <summary>
        /// When false, a subclass completes the request before Request returns instead of finishing
        /// later.
        /// </summary>
        public bool async  = true;
        public Dictionary< string, object > data = new Dictionary< string, object >();

        // header
        public Dictionary< string, string > headers = new Dictionary< string, string >()
        {
            { "Content-Type", "application/x-www-form-urlencoded" },
            { "User-Agent", string.Empty }
        };
        public Dictionary< string, string > responseHeaders = new Dictionary< string, string >();

        // output property
        public string method
        {
            get { return _method; }
            // Stored upper-cased, so subclasses can compare against "POST" whatever casing the
            // caller used.
            set { _method = value.ToUpper(); }
        }

        public string contentType
        {
            // Reads and writes the Content-Type entry of headers. The entry exists from
            // construction, so the getter finds it unless a caller removed the key.
            get { return headers[ "Content-Type" ]; }
            set { headers[ "Content-Type" ] = value; }
        }

        public string userAgent
        {
            get { return headers[ "User-Agent" ]; }
            set { headers[ "User-Agent" ] = value; }
        }

        public string message      { get; protected set; }
        public int statusCode      { get; protected set; }

        public string ResponseText
        {
            // Decodes the body as UTF-8. The setter encodes back to UTF-8, so text a subclass sets
            // reads back unchanged.
            get { return Encoding.UTF8.GetString( ResponseBytes, 0, ResponseBytes.Length ); }
            protected set { ResponseBytes = Encoding.UTF8.GetBytes( value ); }
        }
        public byte[] ResponseBytes
        {
            get { return responseBytes; }
            protected set { responseBytes = value; }
        }



#region Methods
        /**************************************
         * Protected Methods
         **************************************/
        protected void Timeout( System.Threading.TimerCallback cb )
        {
            // A period of -1 makes the timer fire once, timeout milliseconds after this call
            // (30000 ms by default).
            timer = new System.Threading.Timer( cb, null, timeout, -1 );
        }

        protected void OnCompleted()
        {
            // The timer is disposed before the callback, so a pending timeout does not fire after
            // completion. It is null if Timeout was never called.
            if( timer != null ) timer.Dispose();
            if( callback != null ) callback( this );
        }
#endregion


#region Interface
        /**************************************
         * Abstarct Method
         **************************************/
        public abstract void Request();
        /// <summary>
        /// Receives whatever the subclass passes, such as a finished WWW or a parsed browser reply.
        /// It must end with OnCompleted so the callback runs.
        /// </summary>
        protected abstract void OnResponse( params object[] objects );
#endregion

        /**************************************
         * Public Method
         **************************************/
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The dump lists URL, status, posted fields, message and body, then request headers,
            // response headers and mode, with separator lines between the groups.
            sb.AppendLine( "[URL] " + url );
            sb.AppendFormat( "[Status] {0} \n", statusCode );

            sb.AppendLine( "[Post]" );

            foreach( var field in data )
            {
                sb.AppendFormat( "\t{0}: {1}\n",field.Key, field.Value.ToString() );
            }

            sb.AppendLine( "[Message] " + message );
            sb.AppendLine( "[Text] " + ResponseText );
            sb.AppendLine( "----------------------------------------------------------" );

            sb.AppendLine( "[Request Headers]" );
            foreach( var field in headers )
            {
                sb.AppendFormat( "\t{0}: {1}\n", field.Key, field.Value );
            }

            sb.AppendLine( "----------------------------------------------------------" );

            sb.AppendLine( "[Response Headers]" );
            foreach( var field in responseHeaders )
            {
                sb.AppendFormat( "\t{0}: {1}\n", field.Key, field.Value );
            }

            sb.AppendLine( "----------------------------------------------------------" );
            sb.AppendFormat( "[UserData] {0}\n", userData == null ? "null" : userData.ToString() );
            sb.AppendFormat( "[Mode] {0}\n", async ? "Async" : "Sync" );
            sb.AppendLine( "----------------------------------------------------------" );

            return sb.ToString();
        }
    }
}
