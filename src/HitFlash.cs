using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Flashes a character's materials when it is hit.
/// </summary>
public class HitFlash : MonoBehaviour
{
    /// <summary>
    /// How long a flash lasts, in seconds.
    /// </summary>
    const float FlashTime = 0.1f;

    /// <summary>
    /// The colour a material takes while it flashes.
    /// </summary>
    static readonly Color FlashColor = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// The original colour of each material that is flashing, so a flash of a shared material is
    /// undone once.
    /// </summary>
    static readonly Dictionary<Material, Color> s_flashing = new Dictionary<Material, Color>();

    readonly List<Material> m_materials = new List<Material>();
    CharController m_owner;
    float m_endTime = -1f;

    public void Init(Renderable renderable, CharController owner, Renderable wingRenderable)
    {
        m_owner = owner;
        m_materials.Clear();
        _AddMaterials(renderable);
        _AddMaterials(wingRenderable);
    }

    void _AddMaterials(Renderable renderable)
    {
        if (renderable == null)
            return;
        for (int i = 0; i < renderable.renderers.Count; i++)
        {
            if (renderable.renderers[i] != null)
                m_materials.AddRange(renderable.renderers[i].materials);
        }
    }

    public void Flash()
    {
        if (m_owner != null && !m_owner.gameObject.activeInHierarchy)
            return;
        for (int i = 0; i < m_materials.Count; i++)
        {
            if (!s_flashing.ContainsKey(m_materials[i]))
            {
                s_flashing.Add(m_materials[i], m_materials[i].color);
            }
            m_materials[i].color = FlashColor;
        }
        m_endTime = Time.time + FlashTime;
    }

    void Update()
    {
        if (m_endTime >= 0f && Time.time >= m_endTime)
        {
            ResetHitFlash();
        }
    }

    /// <summary>
    /// Returns true when this component restored the materials itself.
    /// </summary>
    public bool ResetHitFlash()
    {
        if (m_endTime < 0f)
            return false;
        m_endTime = -1f;
        for (int i = 0; i < m_materials.Count; i++)
        {
            Color color;
            if (s_flashing.TryGetValue(m_materials[i], out color))
            {
                m_materials[i].color = color;
                s_flashing.Remove(m_materials[i]);
            }
        }
        return true;
    }

    public static void ClearStaticManagedData()
    {
        s_flashing.Clear();
    }
}
