using System;
using System.Collections.Generic;

namespace WebProtocol
{
    /// <summary>
    /// One request sent by CHttp and what came back: the response text and headers, or the error.
    /// Each kind names the Web.BaseHttp that sends it.
    /// </summary>
    public abstract class CHttpImp
    {
        public string url = string.Empty;
        public object[] userData;
        public string respText = string.Empty;
        public string error = string.Empty;
        public Dictionary<string, string> respHeaders = new Dictionary<string, string>();

        public abstract Type httpType { get; }
    }
}
