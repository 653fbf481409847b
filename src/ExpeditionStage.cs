/*
 * Holds editor-assigned references for one stage entry: its level type (CP by default), a UILevel,
 * animations, effect objects, a star texture and particles.
 */
using UnityEngine;

public class ExpeditionStage : MonoBehaviour
{
    public LevelType type = LevelType.CP;
    public UILevel uiLevel;
    public Animation ani;
    public GameObject SFX;
    public GameObject LoopSFX;
    public GameObject OpenSFX;
    public GameObject ClearSprite;
    public GameObject StartSFX;
    public GameObject CloseSFX;
    public Texture starTexture;
    public ParticleSystem Parttexture;
    public Animation RockAni;
}
