namespace GLib
{
    /// <summary>
    /// Writer handed to IWebMsg.Serialize.
    /// </summary>
    public class GUtJsSerializer
    {
    }
}
