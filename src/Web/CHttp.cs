/*
 * Builds one request around a CHttpImp subtype created by reflection, optionally encrypting the
 * string form fields. An Accept-Language header goes ahead of the caller's options, and everything
 * is passed to Web.Http.Request. When the response arrives, its headers, its text and an error
 * string are copied onto that same CHttpImp object before fnCallback receives it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace WebProtocol
{
    /// <summary>
    /// Sends a request of a CHttpImp kind through Web.Http and hands the filled CHttpImp to the
    /// callback.
    /// </summary>
    public static class CHttp
    {
        /// <param name="impType">A CHttpImp kind, e.g. typeof(CHttpImp_WWW).</param>
        /// <param name="bEncrypt">Each text field is sent as CWebService.EncryptPostData makes it.</param>
        /// <param name="options">WebHeaderCollections of request headers.</param>
        public static void Request(Type impType, string url, Dictionary<string, object> postData, string method,
                                   string userAgent, string language, bool bAsync, bool bEncrypt,
                                   Action<CHttpImp> fnCallback, object[] userData, params object[] options)
        {
            // impType needs a public parameterless constructor and must derive from CHttpImp;
            // otherwise creating the object or the cast throws.
            CHttpImp imp = (CHttpImp)Activator.CreateInstance(impType);
            imp.url = url;
            imp.userData = userData;

            // Without encryption the caller's own dictionary is passed on as it is.
            Dictionary<string, object> data = postData;
            if (bEncrypt)
            {
                data = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> field in postData)
                {
                    // Only string values are encrypted: each becomes UTF-8 bytes, is encrypted in
                    // place and is read back as ASCII text. Other values go through unchanged.
                    string text = field.Value as string;
                    if (text != null)
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(text);
                        WebService.CWebService.EncryptPostData(ref bytes);
                        data.Add(field.Key, Encoding.ASCII.GetString(bytes));
                    }
                    else
                    {
                        data.Add(field.Key, field.Value);
                    }
                }
            }

            WebHeaderCollection languageHeader = new WebHeaderCollection();
            languageHeader.Set("Accept-Language", language);
            List<object> allOptions = new List<object>();
            // The Accept-Language header always comes first, ahead of any options the caller
            // passes.
            allOptions.Add(languageHeader);
            if (options != null)
            {
                allOptions.AddRange(options);
            }

            Web.Http.Request(imp.httpType, method, url, data, userAgent, bAsync, http =>
            {
                imp.respHeaders = http.responseHeaders;
                if (http.exception == null)
                {
                    // A success with no body gives empty text, and the error is set to empty,
                    // which marks the success for the caller.
                    imp.respText = http.ResponseBytes == null ? string.Empty : http.ResponseText;
                    imp.error = string.Empty;
                }
                else
                {
                    imp.respText = string.Empty;
                    // CWebServiceResult knows a timeout by the text "Timeout".
                    imp.error = http.exception is TimeoutException ? "Timeout" : (string.IsNullOrEmpty(http.message) ? http.exception.Message : http.message);
                }
                // The callback runs on failure too, with empty text and the error filled in.
                if (fnCallback != null)
                {
                    fnCallback(imp);
                }
            }, userData, allOptions.ToArray());
        }
    }
}
