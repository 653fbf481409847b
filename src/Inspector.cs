/// <summary>
/// The debug overlay's daemon for DebugMain.Visible.Inspector, made once by DebugMain when it
/// starts capturing logs.
/// </summary>
public class Inspector : CDaemon<Inspector>
{
}
