/*
 * Declares a web message's name, action URL and bool-returning serialization.
 */
using UnityEngine;

public interface IWebMsg
{
    string MsgName { get; }
    string ActionUrl { get; }

    bool Serialize(GLib.GUtJsSerializer serial);
	
}
