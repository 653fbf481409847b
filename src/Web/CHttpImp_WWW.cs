using System;

namespace WebProtocol
{
    /// <summary>
    /// A request sent through the engine's WWW.
    /// </summary>
    public class CHttpImp_WWW : CHttpImp
    {
        public override Type httpType
        {
            get { return typeof(Web.WWWHttp); }
        }
    }
}
