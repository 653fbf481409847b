/*
 * Holds one region's key, name, URL, maintenance fields and a table of servers keyed by string.
 * The JSON constructor fills only the key, name and URL, and ToString writes those same three back
 * as JSON, so every other field must be set directly. GetDefaultServerInfo looks m_DefaultServer
 * up in ServerList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AreaInfo
{
    public string            m_Key = string.Empty;
    public string            m_Name = string.Empty;
    public string            m_url = string.Empty;
    public bool m_bMaintain;
    public string m_bMaintainContent = string.Empty;
    public string m_bMaintainTime = string.Empty;
    public string m_bMaintainURL = string.Empty;
    //默认选服务器序号
    public string m_DefaultServer = string.Empty;
    public Dictionary<string, ServerInfo> ServerList = new Dictionary<string, ServerInfo>();

    public string m_UpdataURL = string.Empty;
    public AreaInfo()
	{
        
	}

	public AreaInfo(string json)
	{  
        var dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, System.Object>;
        // If the result is not a JSON object, the as cast yields null and every field keeps its
        // initializer value.
        if (dict != null)
        {
            if (dict.ContainsKey("Key"))
            {
                m_Key = Convert.ToString(dict["Key"]);
            }

            if (dict.ContainsKey("Name"))
            {
                m_Name = Convert.ToString(dict["Name"]);
            }

            if (dict.ContainsKey("URL"))
            {
                m_url = Convert.ToString(dict["URL"]); 
            }
        }
    }
    //获取默认服务器信息
    public ServerInfo GetDefaultServerInfo()
    {
        // Returns null when no default is set or when that key is absent from ServerList.
        if (!string.IsNullOrEmpty(m_DefaultServer) && ServerList.ContainsKey(m_DefaultServer))
        {
            return ServerList[m_DefaultServer];
        }

        return null;
    }
    //将区域的Key、Name、URL序列化为JSON字符串
    public string ToString()
    {
        Dictionary<string, string> areaDict = new Dictionary<string, string>();
        areaDict["Key"] = m_Key;
        areaDict["Name"] = m_Name;
        areaDict["URL"] = m_url;

        return MiniJSON.Json.Serialize(areaDict);
    }
}
