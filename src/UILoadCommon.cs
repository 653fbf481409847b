using UnityEngine;

/// <summary>
/// Places a shared UI prefab (hero icon, item slot, equipment) under this object when it wakes;
/// goUI is the placed copy.
/// </summary>
public class UILoadCommon : MonoBehaviour
{
    public string m_sPath = string.Empty;

    private GameObject m_goUI = null;

    public GameObject goUI
    {
        get
        {
            Load();
            return m_goUI;
        }
    }

    void Awake()
    {
        Load();
    }

    void Load()
    {
        if (m_goUI == null && m_sPath != string.Empty)
        {
            m_goUI = NGUITools.AddChild(gameObject, Resources.Load(m_sPath) as GameObject);
        }
    }
}
