using UnityEngine;

/// <summary>
/// Name and VIP label that follows a lobby character on the 2D layer of UILobby. UILobby pools
/// them; a pooled one is given a new target and name.
/// </summary>
public class LobbyHUDName : MonoBehaviour
{
    public UILabel m_Name;
    public UILabel m_VIP;
    public Color m_PlayerColor = Color.white;
    public Color m_NPCColor = Color.yellow;

    private UILobby m_Lobby = null;
    private Transform m_Target = null;
    private float m_fHeightOffset = 0f;
    private bool m_bEnable = true;

    public void Initialize(UILobby lobby, UIPanel panel, string name, int vip)
    {
        m_Lobby = lobby;
        if (panel != null)
        {
            transform.parent = panel.transform;
            transform.localScale = Vector3.one;
        }
        SetName(name, false);
        SetVIP(vip);
    }

    public void SetName(string name, bool npc)
    {
        m_Name.text = name;
        m_Name.color = npc ? m_NPCColor : m_PlayerColor;
    }

    public void SetVIP(int vip)
    {
        m_VIP.text = vip.ToString();
        m_VIP.gameObject.SetActiveSafe(vip > 0);
    }

    /// <summary>
    /// Follows target from now on; with updateNow the label moves to it at once.
    /// </summary>
    public void SetTarget(Transform target, bool updateNow)
    {
        m_Target = target;
        if (updateNow)
        {
            UpdatePosition(true);
        }
    }

    public void SetFontSize(int size)
    {
        m_Name.fontSize = size;
    }

    public void SetHeightOffset(float offset)
    {
        m_fHeightOffset = offset;
    }

    public void SetEnable(bool enable)
    {
        m_bEnable = enable;
        gameObject.SetActiveSafe(enable);
    }

    /// <summary>
    /// Places the label over its target. A hidden label is moved only when force is set, as for
    /// the main character.
    /// </summary>
    public void UpdatePosition(bool force)
    {
        if (m_Target == null || m_Lobby == null || !m_Lobby.EnableSet3DTo2D || (!m_bEnable && !force))
        {
            return;
        }
        Vector3 pos = m_Lobby.Get2DLocalPosition(m_Target.position);
        pos.y += m_fHeightOffset;
        transform.localPosition = pos;
    }

    /// <summary>
    /// Whether a screen point lies on the label, so a tap on a name selects its character.
    /// </summary>
    public bool Intersect(Vector3 mousePos)
    {
        if (m_Lobby == null || !m_bEnable || !gameObject.activeInHierarchy)
        {
            return false;
        }
        // The point in the 2D layer's local units, measured from the screen centre like the label.
        float scale = UIAutoResize.UIScale;
        Vector3 local = new Vector3((mousePos.x - Screen.width * 0.5f) * scale, (mousePos.y - Screen.height * 0.5f) * scale, 0f);
        Vector3 offset = local - transform.localPosition;
        return Mathf.Abs(offset.x) <= m_Name.width * 0.5f && Mathf.Abs(offset.y) <= m_Name.height * 0.5f;
    }
}
