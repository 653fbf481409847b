using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A fly item (projectile): flies from its shooter along the frame data and hits what it meets.
/// </summary>
public class ProjectileComponent : MonoBehaviour
{
    public Transform _pCenterTransform;
    public Transform TGP;
    public bool bDestroy;
    public bool ShowAtkRange;

    CharController m_Owner;
    BscFrameData m_BscData;
    FightSkill m_Skill;
    GameSFX m_FlyItem;
    float m_fFlown;

    /// <summary>
    /// The fly item sets off along its forward at FP4 units a second and goes FP5 units; the first
    /// foe within FP1 of it takes the hit (the skill's when it was shot by a skill).
    /// </summary>
    public void Init(CharController owner, BscFrameData bscData, bool isSkill, GameSFX flyItem)
    {
        m_Owner = owner;
        m_BscData = bscData;
        m_Skill = isSkill ? owner.Influence.GetFightSkill(owner.CharAnimation.PlayingAnimationID) : null;
        m_FlyItem = flyItem;
        m_fFlown = 0f;
        bDestroy = false;
        enabled = true;
    }

    void Update()
    {
        TELRIRELMainController main = TELRIRELMainController.Instance;
        if (bDestroy || m_Owner == null || main == null)
            return;
        float step = m_BscData.FP4 * Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
        transform.position += transform.forward * step;
        m_fFlown += step;
        List<IController> foes = main.iCtrlManager.GetGroupByCamp(m_Owner.Camp, false);
        for (int i = 0; foes != null && i < foes.Count; ++i)
        {
            IController foe = foes[i];
            if (foe == null || foe.IsDead || MathFormula.SqrMagnitude2D(transform.position, foe.Position) > m_BscData.FP1 * m_BscData.FP1)
                continue;
            m_Owner.Influence.__OnEventAttackPoint(m_BscData, m_Skill, transform, foe, m_Owner.CharAttr);
            End();
            return;
        }
        if (m_fFlown >= m_BscData.FP5)
            End();
    }

    void End()
    {
        bDestroy = true;
        enabled = false;
        if (m_FlyItem != null)
            m_FlyItem.Stop();
    }
}
