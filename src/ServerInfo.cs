/*
 * Record of one server's id, name, status and URL, built from explicit values or from a
 * deserialized JSON object.
 */
using System;
using System.Collections.Generic;

public class ServerInfo
{
    public int m_sID = 0;
    public string m_sName = string.Empty;
    public string m_sStatus = string.Empty;
    public string m_sUrl = string.Empty;

    public ServerInfo(int id, string name, string status, string url)
    {
        m_sID = id;
        m_sName = name;
        m_sStatus = status;
        m_sUrl = url;
    }

    public ServerInfo(Dictionary<string, System.Object> dict)
    {
        // Indexing throws if any of the four keys is missing, and the key casing differs between
        // entries and must match exactly.
        m_sID = Convert.ToInt32(dict["server_id"]);
        m_sName = Convert.ToString(dict["Name"]);
        m_sStatus = Convert.ToString(dict["status"]);
        m_sUrl = Convert.ToString(dict["Url"]);
    }
}
