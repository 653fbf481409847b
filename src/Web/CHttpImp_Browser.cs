using System;

namespace WebProtocol
{
    /// <summary>
    /// A request sent by the page hosting the web player.
    /// </summary>
    public class CHttpImp_Browser : CHttpImp
    {
        public override Type httpType
        {
            get { return typeof(Web.BrowserHttp); }
        }
    }
}
