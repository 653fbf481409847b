using UnityEngine;
/// <summary>
/// 管理要管理多個相同型態物件的光效
/// 需掛在最上層為父Prefab上(管理 與物件 相同的父Prefabt)
/// </summary>
public class UILightControlManager : MonoBehaviour 
{

    UILightControl[] m_Lights;

    bool haveLight { 
        get { return m_Lights.Length > 0; } 
    }
    /// <summary>
    /// Only UILightControl components on children active at Awake are collected; later ones are
    /// never controlled.
    /// </summary>
    void Awake()
    {
        m_Lights = base.gameObject.GetComponentsInChildren<UILightControl>();
    }
    /// <summary>
    /// 將光效 設為打開 或 關閉
    /// </summary>
    /// <param name="_light">true開啟||false關閉</param>
    public void setLight(bool _light) {

        // With no children found these loops do nothing.
        for (int i = 0; i < m_Lights.Length; ++i)
        {
            m_Lights[i].setLight(_light);
        }

    }
    /// <summary>
    /// 將光效全部打開 與 setLight(true) 效果相同一樣
    /// </summary>
    public void LightOn()
    {
        for (int i = 0; i < m_Lights.Length; ++i)
        {
            m_Lights[i].setLight(true);
        }
    }
    /// <summary>
    /// 將光效全部關閉 與 setLight(false) 效果相同一樣
    /// </summary>
    public void LightOff() 
    {
        for (int i = 0; i < m_Lights.Length; ++i)
        {
            m_Lights[i].setLight(false);
        }
    }
}
