using System;

namespace WebProtocol
{
    /// <summary>
    /// A request sent through .NET's HttpWebRequest.
    /// </summary>
    public class CHttpImp_HttpWebRequest : CHttpImp
    {
        public override Type httpType
        {
            get { return typeof(Web.WebRequestHttp); }
        }
    }
}
