/*
 * Sends HTTP requests with HttpWebRequest. Request turns the form data into a body or a query
 * string, applies headers and stored cookies, then sends synchronously or asynchronously. Every
 * path ends in OnResponse, with either the request and an async result or an exception. OnResponse
 * collects the status, headers, body and cookies, or the error, and then calls OnCompleted.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.IO;

namespace Web
{

	public class WebRequestHttp : BaseHttp
	{

		public WebRequestHttp() : base()
		{

		}

		private static RemoteCertificateValidationCallback sCertificateValidationCallback;

		public override void Request()
		{
			// Sets a process-wide ServicePointManager callback, so any certificate error rejects
			// the connection for every HttpWebRequest in the app.
			ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
			bool isPost = method == "POST";
			var formFields = new List<string>(data.Count);
			// Only string values are sent; other value types are skipped.
			foreach( var item in data )
			{
				if(item.Value is string)
				{
					formFields.Add( string.Format( "{0}={1}", item.Key, WWW.EscapeURL(item.Value as string) ) );
				}
			}
			string dataString = string.Join( "&", formFields.ToArray() );
			byte[] byteArray = Encoding.UTF8.GetBytes(dataString);
			string token = url.IndexOf("?")==-1 ? "?" : "&";
			// Non-POST requests carry the data in the URL, joined with "?" or "&" depending on
			// whether a query already exists. POST leaves the URL unchanged.
			url += isPost || dataString == string.Empty ? string.Empty : token + dataString;

			try
			{
				HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
				request.UserAgent = userAgent;
				request.Method = method;
				request.ContentLength = isPost ? byteArray.Length : 0;
				request.ContentType = contentType;
				request.Timeout = timeout;

				// headers
				foreach( var item in this.headers )
				{
					// Headers that Headers.Set refuses are skipped silently.
					try
					{
						request.Headers.Set( item.Key, item.Value );
					}
					catch( ArgumentException )
					{
					}
				}

				// Cookies (should be the last to create nor to override manual headers)
				request.CookieContainer = new CookieContainer();
				// Cookies are looked up for the final URL, after any query data was appended.
				if( Utils.GetCookieHeader(url) != string.Empty )
				{
					request.Headers.Add( "Cookie", Utils.GetCookieHeader(url) );
				}
				// Afterwards, headers reflects what the request actually carries, including the
				// Cookie header.
				headers.Clear();
				foreach( string kk in request.Headers.AllKeys )
				{
					headers[ kk ] = request.Headers.Get( kk );
				}

				if( @async )
				{
					Timeout( delegate(object state) {
						// Aborting makes the pending request end with a WebException, which
						// completes through OnResponse.
						request.Abort();
					} );
					if( isPost )
					{
						// The body is written in the request-stream callback. If that fails, the
						// error goes to OnResponse(ex) and no response is requested.
						request.BeginGetRequestStream(delegate(IAsyncResult strmResult) {
							try
							{
								using( Stream stream = request.EndGetRequestStream(strmResult) )
								{
									stream.Write( byteArray, 0, byteArray.Length );
								}
							}
							catch( Exception ex )
							{
								OnResponse( ex );
								return;
							}
							request.BeginGetResponse(delegate(IAsyncResult result){
								OnResponse( request, result );
							}, null);
						}, null);
					}
					else
					{
						request.BeginGetResponse(delegate(IAsyncResult result){
							OnResponse( request, result );
						}, null);
					}
				}
				else
				{
					if( isPost )
					{
						using (var stream = request.GetRequestStream())
						{
							stream.Write( byteArray, 0, byteArray.Length );
						}
					}
					// A null async result tells OnResponse to call GetResponse synchronously.
					OnResponse( request, null );
				}

			}
			catch( Exception ex )
			{
				// Network, URL and timeout errors become a result; any other exception propagates
				// to the caller.
				if( ex is WebException || ex is UriFormatException || ex is System.TimeoutException )
				{
					OnResponse( ex );
					return;

				}
				else
				{
					throw;
				}
			}
		}

		protected override void OnResponse(params object[] objects)
		{
			// The arguments are either one exception, or the request plus its async result, which
			// is null for synchronous sends.
			if( objects[0] is Exception )
			{
				Exception ex =objects[0] as Exception;
				this.exception = ex;
				this.message = ex.Message;
			}
			else
			{
				HttpWebRequest request = objects[0] as HttpWebRequest;
				IAsyncResult result = objects[1] as IAsyncResult;
				HttpWebResponse response = null;
				try
				{
					if( result != null )
						response = request.EndGetResponse(result) as HttpWebResponse;
					else
						response = request.GetResponse() as HttpWebResponse;
				}
				catch( WebException ex )
				{

					// A protocol error still carries the server's response, so the status, headers
					// and body of e.g. a 404 are read. Other failures keep the exception. The
					// message is set in both cases.
					if( ex.Status == WebExceptionStatus.ProtocolError )
					{
						response = ex.Response as HttpWebResponse;
					}
					else
					{
						this.exception = ex;
					}
					this.message = ex.Message;
				}

				if( response != null )
				{

					statusCode = (int)response.StatusCode;

					// response headers
					foreach (string key in response.Headers.AllKeys)
					{
						this.responseHeaders[key] = response.Headers.Get(key);
					}


					using (StreamReader sr = new StreamReader(response.GetResponseStream()))
					{
						this.ResponseText = sr.ReadToEnd();
					}

					// Response cookies are stored under the request URL's host for later requests.
					if( response.Cookies != null )
						Utils.SetCookies(url,response.Cookies);

				}
			}
			// Runs on every path, including errors.
			OnCompleted();
		}
	}

}
