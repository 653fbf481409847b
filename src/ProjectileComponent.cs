using UnityEngine;

/// <summary>
/// A fly item (projectile): flies from its shooter along the frame data and hits what it meets.
/// </summary>
public class ProjectileComponent : MonoBehaviour
{
    public Transform _pCenterTransform;
    public Transform TGP;
    public bool bDestroy;
    public bool ShowAtkRange;

    public void Init(CharController owner, BscFrameData bscData, bool isSkill, GameSFX flyItem)
    {
        throw new System.NotImplementedException();
    }
}
