/*
 * Turns one light sprite on and off. If none is assigned, Awake takes the last UISprite returned
 * by GetComponentsInChildren, including inactive ones. Every public method does nothing, or
 * returns false, when there is no light.
 */
using UnityEngine;

/// <summary>
/// 物件與光效控制的腳本
/// 需要掛在"包含"光效與背景物件上的最外層
/// ex : 按鈕物件
/// </summary>
public class UILightControl : MonoBehaviour {
    public UISprite m_Light;

    bool haveLight {
        get { return (m_Light != null); }
    }
    void Awake()
    {
        if (m_Light == null)
        {
            UISprite[] _lights = base.gameObject.GetComponentsInChildren<UISprite>(true);
            // The search covers this object and its descendants, and it includes inactive ones so
            // that a light that starts hidden is still found.
            m_Light = _lights[_lights.Length - 1];
        }

    }
    /// <summary>
    /// 檢查光效物件是否為active狀態
    /// </summary>
    /// <returns>是否為active狀態</returns>
    public bool isLight() { 
        if(haveLight) {
            // isActiveAndEnabled is also false when any parent is inactive, so this can return
            // false even after setLight(true).
            return m_Light.isActiveAndEnabled;
        }
        return false;
    }
    /// <summary>
    /// 將光效打開或關閉
    /// </summary>
    /// <param name="_Open">true打開 false關閉</param>
    public void setLight(bool _Open) 
    {
        if (haveLight)
        {
            m_Light.gameObject.SetActiveSafe(_Open);
        }
    }
    /// <summary>
    /// 將光效關閉(active狀態設為false)
    /// </summary>
    public void closeLight() 
    {

        if (haveLight)
        {
            m_Light.gameObject.SetActiveSafe(false);
        }
    }
    /// <summary>
    /// 將光效開啟(active狀態設為true)
    /// </summary>
    public void openLight() 
    {

        if (haveLight)
        {
            m_Light.gameObject.SetActiveSafe(true);
        }
    }
}
