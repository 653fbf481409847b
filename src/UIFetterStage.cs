/*
 * Fills one card in the scrolling hero list. When given a hero other than the last one, it swaps
 * the hero's portrait prefab under the texture parent, puts the panel one above the given depth,
 * and reads the stage name and open-time text from the fetter level table.
 */
using UnityEngine;

public class UIFetterStage : MonoBehaviour
{
    private int m_iHeroID;
    private GameObject m_goHeroTexture;
    public UIPanel m_Panel;
    public GameObject m_goTextureParent;
    public UILabel m_LevelName;
    public GameObject m_NoOpen;
    public UILabel m_OpenTime;


    public void Init(Hero h, int depth, bool open = false)
    {
        // Everything below runs only when the hero ID changes. A recycled card given the same hero
        // again keeps its portrait and labels, and a new open flag on its own is not applied.
        if (m_iHeroID != h.m_iHeroID)
        {
            m_iHeroID = h.m_iHeroID;
            if (m_goHeroTexture != null)
            {
                Destroy(m_goHeroTexture);
                m_goHeroTexture = null;
            }
            if (m_Panel == null)
            {
                m_Panel = gameObject.GetComponent<UIPanel>();
            }
            m_Panel.depth = depth + 1;
            // For hero 1001 this loads UILocal/Prefabs/HeroTexture/1001_B; if no such prefab
            // exists, the card stays without a portrait.
            string clip_name = m_iHeroID.ToString() + "_B";
            GameObject go = Resources.Load("UILocal/Prefabs/HeroTexture/" + clip_name) as GameObject;
            if (go != null)
            {
                m_goHeroTexture = NGUITools.AddChild(m_goTextureParent, go);
                m_goHeroTexture.transform.localPosition = go.transform.localPosition;
            }

            m_LevelName.text = Localization.Get( CommonData.Instance.mFetterLevelTable.GetValue<string>(m_iHeroID, "UIContentID", string.Empty));
            m_OpenTime.text = Localization.Get( CommonData.Instance.mFetterLevelTable.GetValue<string>(m_iHeroID, "OpenTime", string.Empty));
            m_NoOpen.SetActiveSafe(!open);
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
