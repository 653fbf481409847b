/*
 * Drives a non-player fighter on top of CharController. It covers setup, AI choice, per-frame
 * movement and animation, hit reactions, death, a timed dissolve and a return to an object pool.
 * The engine is expected to call AddComponents, then GetRef, then _Init, and then ResetData for
 * each spawn; ResetData picks and installs the AI that later callbacks forward to. Hits enter
 * through InterAct and go to _DoHit. On death, _DoHit plays a ragdoll or a dead animation and
 * schedules DeadMaterial, which swaps in dissolve materials. Update then raises the dissolve
 * amount until _DestorySelf hands the object back to the pool through DestroyGameObject. Instances
 * with Boss value 4 also run a 15-second timer in Update that makes them leave through _PopOut,
 * and they drop treasure while being hit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Instances are reused: DestroyGameObject adds them to NewObjectPool, and ResetData resets the
/// dissolve state, AI, HUD bars and the Boss 4 timer for each new spawn.
/// </summary>
public class NPCController : CharController
{
    #region Variables
    /// <summary>
    /// Holds the spawn data's AI number as text, so it reads "-1" when ResetData chose AutoCharAI.
    /// </summary>
    public string AIID;
    /// <summary>
    /// Holds one Material array per renderer, in the same order as renderable.renderers.
    /// DeadMaterial builds it once and reuses it later, and the swap in DeadMaterial relies on the
    /// indices matching.
    /// </summary>
    List<Material[]> dissolvers = new List<Material[]>();
    ReRagdoll m_ReRagdool;
    /// <summary>
    /// Set by DeadMaterial once the dissolve materials are in place; Update then advances
    /// fDissolveTime while it is true.
    /// </summary>
    bool doingDissolver = false;
    float fDissolveTime = 0f;
    /// <summary>
    /// Dissolve rate per second of scaled time, so the amount goes from 0 past 1 in about 2
    /// seconds.
    /// </summary>
    const float m_fDestruktionSpeed = 0.5f;
    /// <summary>
    /// Looks up this character's arena score as a Monster entry keyed by its MonsterID.
    /// </summary>
    public override bool TryGetScore(FightingBehavior.ARAM aram, IController acter, out int score)
    {
      return aram.TryGetScore(ArenaScoreTable.EType.Monster, CharAttr.MonsterID, acter, out score);
    }
    /// <summary>
    /// Once true, Update returns early for a living Boss 4 instance, so movement, animation and
    /// radar updates stop while _PopOut runs.
    /// </summary>
    bool isIntoGoblinRetreat = false;
    HitFlash hitFlash;
    /// <summary>
    /// Cycles through 0–4 for CharAI attack chains; DoSkill and DoDodge set it back to 0.
    /// </summary>
    int m_AttackLoop = 0;
    int iNormalAttackID;
    /// <summary>
    /// An absolute Time.time deadline for the Boss 4 retreat; -1 means no deadline is pending.
    /// </summary>
    float intoGoblinRetreatTimer = -1f;
    /// <summary>
    /// Set by PrepareGoblinTreasure and cleared by MakeGoblinTreasure, so each arming yields at
    /// most one type 1 drop.
    /// </summary>
    bool intoGoblinMoveDrop = false;
    /// <summary>
    /// Set by InitMinion; _DestorySelf uses it to unregister this minion from its summoner's
    /// Influence.
    /// </summary>
    public CharController summoner;
    public override int GetAttackLoop
    {
        get
        {
            return m_AttackLoop;
        }
    }

    /// <summary>
    /// Adds the components that GetRef looks up, so this must run before GetRef or those references
    /// stay null.
    /// </summary>
    public override void AddComponents()
    {
        base.AddComponents();
        gameObject.AddComponent<ShakeGameObject>();
        gameObject.AddComponent<HitFlash>();
        gameObject.AddComponent<ReRagdoll>();
    }

    public override void GetRef()
    {
        base.GetRef();

        m_ShakeObject = gameObject.GetComponent<ShakeGameObject>();
        hitFlash = gameObject.GetComponent<HitFlash>();
        m_ReRagdool = gameObject.GetComponent<ReRagdoll>();
    }

    /// <summary>
    /// The ragdoll parts are prepared here but left disabled; only the death path starts the
    /// ragdoll.
    /// </summary>
    public override void _Init()
    {
        base._Init();
        m_ReRagdool._InitRagdollComponents();
        m_ReRagdool.enabled = false;

        Blob = UnityTransform.FindChild("Reference/APControl/Blob");
    }

    public override void ResetData(CharMaker.CharCreateData data)
    {
        // Clears fDissolveTime and sets _Amount back to 0 on any dissolve materials left from an
        // earlier life of this pooled instance.
        ResetDeadMaterialAmount();
        ShowRealShadow(TELRIRELMainController.Instance.ToggleShowMonsterShadow);
        base.ResetData(data);
        if (m_ShakeObject != null)
        {
            m_ShakeObject.enabled = true;
            if (movable != null)
            {
                movable.AddShakeGameObject(m_ShakeObject);
            }
        }

        // An AI value of -1 selects AutoCharAI driven by the spawn's skill IDs; any other value
        // initialises NPCAI with that number. An existing component is reused rather than added
        // again, and the AI is left disabled until StartAI runs.
        if (data.EnemyInfo.m_AI == -1)
        {
            AutoCharAI newAI = gameObject.GetComponent<AutoCharAI>();
            if (newAI == null)
            {
                newAI = gameObject.AddComponent<AutoCharAI>();
            }
            newAI.Init();
            newAI.InitSkillBehavior(data.skillIDs);
            newAI.enabled = false;
            AI = newAI;
        }
        else
        {
            NPCAI newAI = gameObject.GetComponent<NPCAI>();
            if (newAI == null)
            {
                newAI = gameObject.AddComponent<NPCAI>();
            }
            newAI.Init(data.EnemyInfo.m_AI, false);
            newAI.enabled = false;
            AI = newAI;
        }
        AIID = data.EnemyInfo.m_AI.ToString();
        if (hitFlash != null)
        {
            hitFlash.Init(renderable, this, null);
        }

        // Player-camp NPCs get a blue HP bar and all other camps get a red one.
        if (Camp == CampType.PcCamp)
        {
            HUDGameUI.BindHUD(this, ref _HUDObject, HUDHPBarSprite.BarColor.Blue);
        }
        else
        {
            HUDGameUI.BindHUD(this, ref _HUDObject, HUDHPBarSprite.BarColor.Red);
        }

        // The type bar is removed first so that only Boss 1–3 end up with one. Boss 4, the only
        // other value in 1–4, is instead marked as a mission enemy with its bar shown.
        Remove_ARAM_Type_Bar();
        if ((CharAttr.Boss > 0) && (CharAttr.Boss < 5))
        {
            if (CharAttr.Boss == 1 || CharAttr.Boss == 2 || CharAttr.Boss == 3)
            {
                Add_ARAM_Type_Bar(HUDHPBarSprite.ARAM_Bar_Type.NORMAL);
                Update_ARAM_Type_MaxHp();
            }
            else
            {
                HUDObject.HUDHPBarPosControl.SetToBecomeMissionEnemy(true);
                HUDObject.HUDHPBarPosControl.ShowBar(true, true);
            }
        }

        // Arms the retreat deadline: a spawn at Time.time 100 sets 115, and Update starts the
        // retreat on the first frame after that.
        if (CharAttr.Boss == 4)
        {
            intoGoblinRetreatTimer = (Time.time + 15f);
            isIntoGoblinRetreat = false;
            TELRIRELMainController.Instance.Dungeon.intoGoblinNow = true;
        }
        // Parents the character under the NPC collector object.
        UnityTransform.parent = TELRIRELMainController.Instance.NPCCollecter.transform;
    }
    #endregion Variables

    #region Unity_Function
    void Update()
    {
        if (PauseController.Instance.IsPauseGame)
        {
            return;
        }
        // Boss 4 retreat check. It runs only while alive, and nothing after it runs this frame
        // while the main PC has no grid or the retreat has already begun.
        if ((CharAttr.Boss == 4) && (!IsDead))
        {
            if ((TELRIRELMainController.Instance.MainPC.grid == null) || isIntoGoblinRetreat)
            {
                return;
            }
            // The deadline is disarmed to -1 before PopOut, so the retreat fires only once; the
            // buff is added only when the effect table has that key.
            if ((intoGoblinRetreatTimer > 0f) && (intoGoblinRetreatTimer < Time.time))
            {
                intoGoblinRetreatTimer = -1f;
                isIntoGoblinRetreat = true;
                if (CommonData.Instance.mEffectTable.HasKey(60011041))
                {
                    EffectTable eTable = new EffectTable(60011041);
                    Influence.AddBuff(this, new FightEffect(ref eTable, this));
                }
                PopOut();
            }
        }
        
        // At 60 fps each frame adds about 0.0083, so the amount passes 1 after roughly 120 frames.
        // The flag is then cleared so _DestorySelf is scheduled only once, and it destroys the
        // object a second later.
        if (doingDissolver)
        {
            fDissolveTime += m_fDestruktionSpeed * Time.deltaTime;
            SetDeadMaterialAmount(fDissolveTime);
            if (fDissolveTime > 1f)
            {
                fDissolveTime = 0f;
                doingDissolver = false;
                _DestorySelf(1f);
            }
        }
        // A dead character only keeps its blob shadow on the hips during the dead animation; all
        // movement and animation below is skipped.
        if (IsDead)
        {
            if (CharAnimation.IsPlayingDead)
            {
                DoDeadShadowMove();
            }
            return;
        }
        // EnabledMove is read before recoil and movement update, so the move/wait animation choice
        // uses the value from the start of this frame.
        bool bEnabledMove = EnabledMove;
        if (_bRecoil)
        {
            UpdateRecoil();
        }
        UpdateMovement(false);
        if (!CharAnimation.IsPlayingSkill)
        {
            if (IsMoving && bEnabledMove)
            {
                CharAnimation.CrossFadeMove();
            }
            else
            {
                CharAnimation.CrossFadeWait();
            }
        }
        // Turns the radar on when fewer than 6 monsters remain and the fight state is completed,
        // or always in Festival mode.
        if (!isTurnOnRadar)
        {
            if (((TELRIRELMainController.Instance.CurrentMonsterCount() < 6) && TELRIRELMainController.Instance.FightState.IsCompleted) || Scene3D.Scene3DInstance.GameMode(Game.BattleType.Festival))
            {
                ToggleRadar(true);
            }
        }
    }
    #endregion Unity_Function

    #region Function
    /// <summary>
    /// Pushes the character along recoilDir, scaled by MoveSpeed, RecoilRate and frame time. Y is
    /// flattened to zero so the push stays horizontal, and the character turns to face against the
    /// push. _OnMotionEnd clears _bRecoil to stop this.
    /// </summary>
    void UpdateRecoil()
    {
        Vector3 vDir = (recoilDir * MoveSpeed * CharAttr.m_RecoilRate * Time.deltaTime);
        vDir.y = 0;
        movable.AI_DirectionVector = vDir;
        LookTarget(-recoilDir);
    }

    /// <summary>
    /// An attack or dodge still inside its using time blocks a new attack. Bosses pick from a wider
    /// random index range than other NPCs, and -1 from the picker means no attack plays.
    /// </summary>
    public override void DoAttack()
    {
        if (CanAttack)
        {
            if (CharAnimation.IsPlayingAttack || CharAnimation.IsPlayingDodge)
            {
                if (CharAnimation.IsOverUsingTime == false)
                {
                    return;
                }
            }
            if (CharAttr.Boss > 0)
            {
                iNormalAttackID = CharAnimation.RandomAnimationIndex(0, 5, CharAnimation.EType.Attack);
            }
            else
            {
                iNormalAttackID = CharAnimation.RandomAnimationIndex(0, 2, CharAnimation.EType.Attack);
            }
            if (iNormalAttackID == -1)
            {
                return;
            }
            // With CharAI the random pick is replaced by the chain: m_AttackLoop 0 gives ID 1, and
            // 4 gives ID 5 before the loop wraps to 0.
            if (AI is CharAI)
            {
                iNormalAttackID = m_AttackLoop + 1;
                if (m_AttackLoop == 4)
                {
                    m_AttackLoop = 0;
                }
                else
                {
                    m_AttackLoop++;
                }
            }
            // Integer Random.Range excludes its maximum, so the changed attack ID is 5–9.
            if (Influence.IsChangeAtkActived)
            {
                iNormalAttackID = UnityEngine.Random.Range(5, 10);
            }

            // The ID is an offset from NORMAL_ATK_1; if the animation does not start, no buffs
            // fire and no attack start is recorded.
            bool flag = CharAnimation.PlayAttack(AnimationHandler.AnimationID.NORMAL_ATK_1 + iNormalAttackID, false);
            if (!flag)
            {
                return;
            }
            Influence.DoAllActiveSpecialBuff(Influence.DoBuffTime.NORMAL_ATK);
            Influence.Record(Influence.RecordType.AttackStart, 3);
        }
    }

    /// <summary>
    /// CurrentSkillID is set only for the CanUseSkill check and the calls inside it, and it always
    /// returns to -1. Buffs and records use skillNum - 1 as their index.
    /// </summary>
    public override void DoSkill(int skillNum)
    {
        CurrentSkillID = skillNum;
        if (CanUseSkill)
        {
            m_AttackLoop = 0;
            CharAnimation.PlaySkill(skillNum);
            Influence.AddDoSkillSpecialBuff(skillNum - 1);
            Influence.DoAllActiveSpecialBuff(Influence.DoBuffTime.SKILL_ATK);
            Influence.Record(Influence.RecordType.AttackStart, skillNum - 1);
        }
        CurrentSkillID = -1;
        return;
    }

    public override void DoDodge()
    {
        if (CanDodge)
        {
            // The dodge timer is set 2 seconds past the pause controller's CtrlTime, not past
            // Time.time.
            _fDodgeTimer = 2f + PauseController.Instance.CtrlTime;
            m_AttackLoop = 0;
            CharAnimation.PlayDodge(AnimationHandler.AnimationID.DODGE);
        }
    }

    void PopOut()
    {
        StartCoroutine(_PopOut());
    }

    /// <summary>
    /// Waits until the OUT animation may start, then stops the AI. The first loop ends early once
    /// the animation turns invincible, which also triggers the tutorial in tutorial mode. The
    /// second loop waits out the rest of the animation before the HUD is hidden and the object goes
    /// back to the pool.
    /// </summary>
    IEnumerator _PopOut()
    {
        while (!CharAnimation.CanPlayOut)
        {
            yield return null;
        }
        CharAnimation.Play(AnimationHandler.AnimationID.OUT_01, false, AnimationHandler.EWrapMode.ClampForeverOnce);
        StopAI();
        while (CharAnimation.IsPlaying(AnimationHandler.AnimationID.OUT_01))
        {
            if (CharAnimation.Invincible)
            {
                if (TELRIRELMainController.Instance.IsTutorial)
                {
                    TELRIRELMainController.Instance.TriggerTutorials(FTutorialTable.ETiming.GoblinOut, null, () => { });
                }
                break;
            }
            yield return null;
        }
        while (CharAnimation.IsPlaying(AnimationHandler.AnimationID.OUT_01))
        {
            yield return null;
        }
        CanInterAct = false;
        if (HUDObject != null)
        {
            if (HUDObject.HUDHPBarPosControl != null)
            {
                HUDObject.HUDHPBarPosControl.ShowBar(false, false);
            }
            if (HUDObject.HUDRadarPosControl != null)
            {
                HUDObject.HUDRadarPosControl.ToggleRadar(false);
            }
        }
        TELRIRELMainController.Instance.ResetInfluence(this);
        DestroyGameObject();
        // Clears the dungeon's flag and notifies the fight state only after DestroyGameObject has
        // run.
        TELRIRELMainController.Instance.Dungeon.intoGoblinNow = false;
        TELRIRELMainController.Instance.FightState.GoblinPopOut();
    }

    /// <summary>
    /// Only HIT is handled here, and only when the base class accepts the interaction; any other
    /// type returns false.
    /// </summary>
    public override bool InterAct(InterActiveInfo info)
    {
        if (!base.InterAct(info))
        {
            return false;
        }
        switch (info.m_Type)
        {
            case InterActType.HIT:
                // In World Boss mode with a boss record present, the damage is added to the
                // player's total before the hit is applied.
                if ((TELRIRELMainController.Instance.GameMode(Game.BattleType.WorldBoss)) && (Singleton<MainPlayer>.Instance.worldBossManager.BossRecord != null))
                {
                    Singleton<MainPlayer>.Instance.worldBossManager.PlayerDamage += info.m_iDamage;
                }
                _DoHit(info);
                return true;
            default:
                return false;
        }
    }

    private void _DoHit(InterActiveInfo info)
    {
        // The shake, flash and hurt display wait one frame in the coroutine.
        StartCoroutine(AddDamageBoard(info));
        if (!string.IsNullOrEmpty(info.m_sHitSound))
        {
            TELRIRELMainController.Instance.PlayObjectSound(info.m_Activer, gameObject, info.m_sHitSound, GameSoundManager.SEFolderPath, GameSoundManager.DefaultCategories[3], 0f, false);
        }
        // Cut-in 1 rotates the camera around the zero vector, and cut-in 2 around this character's
        // position.
        if (info.m_iCutin == 1)
        {
            TELRIRELMainController.Instance.RotateCutinCamera(false, Vector3.zero, info.m_fCutinTime, 0.2f);
        }
        else if (info.m_iCutin == 2)
        {
            TELRIRELMainController.Instance.RotateCutinCamera(false, UnityTransform.position, info.m_fCutinTime, 0.2f);
        }

        // In the opening dragon fight, HP below 80% of max ends the fight: with MaxHP 1000, HP 799
        // reports an enemy death, starts the end coroutine and skips all hit handling below.
        if (TELRIRELMainController.Instance.IsOpeningDragon && (CharAttr.MaxHP * 0.8f) > CharAttr.HP)
        {
            TELRIRELMainController.Instance.FightState.EnemyDead(CharAttr.MonsterID, CharAttr.Score, () => { }, false);
            StartCoroutine(EndOpeningDragonFight());
            return;
        }

        // The death path runs only on the hit that leaves the character dead. It unregisters the
        // boss views and HP bars, removes the HUD, stops the AI and reports the kill;
        // _MakeTreasure is handed to EnemyDead as its callback.
        if (IsDead)
        {
            if (CharAttr.ViewMode == 1)
            {
                TELRIRELMainController.Instance.BossViewHandler.UnRegister(this);
            }
            // The HP bar is unregistered for ViewMode 1 in Unlimited battles, and otherwise for
            // Boss 2 or 3.
            if (TELRIRELMainController.Instance.eBattleType == Game.BattleType.Unlimited &&
                CharAttr.ViewMode == 1)
            {
                TELRIRELMainController.Instance.BossHPHandler.UnRegister(HUDObject.HUDHPBarPosControl);
            }
            else if (CharAttr.Boss == 2 || CharAttr.Boss == 3)
            {
                TELRIRELMainController.Instance.BossHPHandler.UnRegister(HUDObject.HUDHPBarPosControl);
            }
            DestroyHUDObject();
            StopAI();
            if (m_ShakeObject != null)
            {
                m_ShakeObject.enabled = false;
            }
            SFXPools.Instance.StopOldForNew(info.m_sHitSFXName, SFXPools.Instance.MaxShowSFX);
            CharAnimation.PlayHitEffect(info);
            TELRIRELMainController.Instance.FightState.AddKillCount();
            TELRIRELMainController.Instance.FightState.EnemyDead(CharAttr.MonsterID, CharAttr.Score, _MakeTreasure, CharAttr.Boss == 4);
            TELRIRELMainController.Instance.FightState.FinalShowHandle(Position, false);
            // The hit info is rewritten as a DEAD animation with no knockback distance.
            info.m_AnimationID = AnimationHandler.AnimationID.DEAD;
            info.m_fDistance = 0f;
            switch (CharAttr.Boss)
            {
                case 0:
                    // Ordinary monsters ragdoll when dying is allowed, the roll beats 0.2 (about
                    // 80% of deaths), ragdoll parts exist, the body is below height 1, not in an
                    // air motion, FPSSpeed is above 2, and no dead-condition exists. The ragdoll
                    // gets 4 seconds before dissolving; the fallback dead animation gets 3.
                    if ((TELRIRELMainController.Instance.Flag_DieRagdoll) &&
                        (UnityEngine.Random.value > 0.2f) &&
                        m_ReRagdool != null &&
                        m_ReRagdool.m_Hips != null &&
                        m_ReRagdool.RagdollPartCount != 0)
                    {
                        if ((CharAnimation.APControl.position.y < 1f) &&
                            (!CharAnimation.IsPlayingAirMotion) &&
                            (PauseController.Instance.FPSSpeed > 2) &&
                            !Influence.CheckConditionExistDead())
                        {
                            StartCoroutine(RagDoll(info));
                            Invoke("DeadMaterial", 4f);
                            break;
                        }
                    }
                    CharAnimation.Play(AnimationHandler.AnimationID.DEAD, false, AnimationHandler.EWrapMode.ClampForeverOnce);
                    Invoke("DeadMaterial", 3f);
                    break;
                case 1:
                case 2:
                case 3:
                    CharAnimation.Play(AnimationHandler.AnimationID.DEAD, false, AnimationHandler.EWrapMode.ClampForeverOnce);
                    Invoke("DeadMaterial", 3f);
                    break;
                // Boss 4 also clears the dungeon's goblin flag and notifies the fight state, as
                // _PopOut does. Boss values outside 0–4 match no case here.
                case 4:
                    TELRIRELMainController.Instance.Dungeon.intoGoblinNow = false;
                    TELRIRELMainController.Instance.FightState.GoblinPopOut();
                    CharAnimation.Play(AnimationHandler.AnimationID.DEAD, false, AnimationHandler.EWrapMode.ClampForeverOnce);
                    Invoke("DeadMaterial", 3f);
                    break;
            }
            return;
        }
        // A hit motion plays when ForceBreakSkill is set, or when the character is not invincible,
        // has Resist 0 and is not a boss playing a skill. In every other case only the hit SFX is
        // spawned.
        if ((ForceBreakSkill) ||
            (!(CharAnimation.Invincible || ((CharAttr.Resist != 0) || (CharAnimation.IsPlayingSkill && (CharAttr.Boss != 0))))))
        {
            // A forced break triggers the resist-break action and the resist recovery timer. If
            // the hit carries no animation, it defaults to HIT_BACK with distance 0.5 and speed
            // 20.
            if (ForceBreakSkill && (!IsDead))
            {
                TELRIRELMainController.Instance.ResistBreakAction(this);
                StartCoroutine(WaitForRecoverResistValue(CharAttr.ResistRecoverTime));
                if (info.m_AnimationID == AnimationHandler.AnimationID.NONE)
                {
                    info.m_AnimationID = AnimationHandler.AnimationID.HIT_BACK;
                    info.m_fDistance = 0.5f;
                    info.m_fHitbackSpeed = 20f;
                }
            }
            // The flag is cleared so only one hit uses the forced break.
            ForceBreakSkill = false;
            CharAnimation.PlayHitMotion(info);
            if (info.m_fDistance != 0f)
            {
                // The character turns to face the attacker only when it is not in a skill, the hit
                // has an animation, and ForceEnableFace allows it.
                if (!(CharAnimation.IsPlayingSkill || (info.m_AnimationID == AnimationHandler.AnimationID.NONE)) && ForceEnableFace)
                {
                    Face = -info.m_vForward;
                }
                movable.GotHit(info);
            }
        }
        else
        {
            CharAnimation.CreateCharacterPoolSFX(info.m_sHitSFXName, Game.ETransformType.Parent, AnimationHandler.ESFXType.Other);
        }
        // Every non-lethal hit on a Boss 4 instance spawns a type 2 treasure drop.
        if (CharAttr.Boss == 4)
        {
            _MakeGoblinTreasure(2);
        }
    }

    /// <summary>
    /// Called each frame while the dead animation plays, so the blob shadow follows the hips bone;
    /// it logs and returns when there are no hips.
    /// </summary>
    void DoDeadShadowMove()
    {
        if (CharAnimation.Hips == null)
        {
            DebugFight.LogTemp(name + " cannot find Hips to put Shadow <Blob> !");
            return;
        }
        if (Blob)
        {
            Blob.parent = CharAnimation.Hips;
            Blob.localPosition = Vector3.zero;
            Blob.rotation = UnityTransform.rotation;
        }
    }

    IEnumerator AddDamageBoard(InterActiveInfo info)
    {
        yield return null;
        if (m_ShakeObject != null)
        {
            m_ShakeObject.ShakeObject(false, false, 0, 0f, 0f);
        }
        hitFlash.Flash();
        SFXPools.Instance.StopOldForNew(CharAttr.HurtSFX, SFXPools.Instance.MaxShowSFX);
        CharAttr.PlayHurtDisplay(this);
    }

    /// <summary>
    /// Waiting a frame lets the death bookkeeping finish first. DoDead then stops the animation and
    /// moves the body to the DeathCollide layer, and the ragdoll is pushed along the hit's
    /// direction.
    /// </summary>
    IEnumerator RagDoll(InterActiveInfo info)
    {
        yield return null;
        DoDead();
        m_ReRagdool.StartRagdoll(info.m_vForward.normalized, 1);
    }

    bool _IsClosedHitCaught = false;
    public void CloseHitCaughtProcess()
    {
        _IsClosedHitCaught = true;
    }

    /// <summary>
    /// Holds the caught character still with no HP bar, shadow or AI. It polls in 0.05 s steps
    /// until CloseHitCaughtProcess or m_fCaugthTime; a 0.3 s hold is 6 steps. It then unparents,
    /// exits if dead, and otherwise restores the position when m_iCaughtEndPos is 0. It faces the
    /// fly item or else the attacker, plays the caught animation, polls every 0.1 s for WAIT, and
    /// then resumes the AI and shadow.
    /// </summary>
    public IEnumerator HitCaughtProcess(Vector3 inOriginPos, InterActiveInfo info)
    {
        yield return null;

        _IsClosedHitCaught = false;
        HUDObject.HUDHPBarPosControl.ShowBar(false, false);
        CharAnimation.Stop();
        ShowSimpleShadow(false);
        StopAI();
        float _waitCaughtTime = 0;
        while (!_IsClosedHitCaught && _waitCaughtTime < info.m_fCaugthTime)
        {
            _waitCaughtTime += 0.05f;
            yield return new WaitForSeconds(0.05f);
        }

        UnityTransform.parent = null;
        if (IsDead)
        {
            yield break;  
        }
        recoilDir = Vector3.zero;
        if (info.m_iCaughtEndPos == 0)
        {
            UnityTransform.position = inOriginPos;
        }
        UnityTransform.localRotation = Quaternion.identity;

        if (info.m_FlyItemTransform == null)
        {
            Face = info.m_Activer.UnityTransform.position - UnityTransform.position;
        }
        else
        {
            Face = info.m_FlyItemTransform.position - UnityTransform.position;
        }

        hitFlash.ResetHitFlash();
        CharAnimation.Play(info.m_CaughtAnimationID, true, AnimationHandler.EWrapMode.ClampForeverOnce);
        yield return null;
        while (!CharAnimation.IsPlaying(AnimationHandler.AnimationID.WAIT))
        {
            if (IsDead)
            {
                yield break;
            }
            yield return new WaitForSeconds(0.1f);
        }

        StartAI();
        ShowSimpleShadow(true);
    }

    /// <summary>
    /// A dead character's AI is never re-enabled.
    /// </summary>
    public void StartAI()
    {
        if (IsDead)
        {
            return;
        }
        if (AI != null)
        {
            AI.enabled = true;
        }
    }
    public void StopAI()
    {
        if (AI != null)
        {
            AI.enabled = false;
        }
    }

    /// <summary>
    /// Forwards to the AI that ResetData installed, so this relies on ResetData having run.
    /// </summary>
    protected override void _OnEventNextMotion(BscFrameData bscData)
    {
		AI.OnEventNextMotion();
		return;
	}

    protected override void _OnMotionEnd(AnimationHandler.AnimationID id, AnimationHandler.AnimationID nextAnID)
    {
        base._OnMotionEnd(id, nextAnID);
        // Ends any recoil push that UpdateRecoil was applying during the finished motion.
        _bRecoil = false;
        return;
    }

    /// <summary>
    /// Type 0, 1 and any other value pick the object name; the drop data is requested with the same
    /// type. The current room's treasure manager is reused when it has one, and otherwise a new
    /// object is created at this position and facing.
    /// </summary>
    private void _MakeGoblinTreasure(int type)
    {
        string newName = string.Empty;
        if (type == 0)
        {
            newName = "TreasureManager_Goblin";
        }
        else if (type == 1)
        {
            newName = "TreasureManager_Goblin_Hit";
        }
        else
        {
            newName = "TreasureManager_Goblin_Run";
        }
        TreasureManager tManager = TELRIRELMainController.Instance.Dungeon.CurrentRoom.GetTreasureManager();
        if (tManager != null)
        {
            tManager.transform.name = newName;
            tManager.transform.position = Position;
            tManager.transform.forward = Face;
            tManager.transform.localScale = Vector3.one;
            tManager.dropInfos.Clear();
            TELRIRELMainController.Instance.DropDataManager.GetDropsInfoForIntoGoblin(this, type, ref tManager.dropInfos);
            tManager.Init(false, false, CampType.PcCamp, TreasureManager.TreasureManagerType.NORMAL);
        }
        else
        {
            GameObject obj = new GameObject(newName);
            if (obj != null)
            {
                obj.transform.position = Position;
                obj.transform.forward = Face;

                tManager = CharMaker.InitTreasure(obj);
                obj.transform.position = Position;
                obj.transform.forward = Face;
                TELRIRELMainController.Instance.DropDataManager.GetDropsInfoForIntoGoblin(this, type, ref tManager.dropInfos);
                tManager.Init(false, false, CampType.PcCamp, TreasureManager.TreasureManagerType.NORMAL);
                tManager.enabled = true;
            }
        }
    }

    /// <summary>
    /// Adds the festival reward only in the final room, for Boss values above 1 or equal to -1. The
    /// room's treasure manager is reused with its drop list cleared, or a new one is created, and
    /// then it is filled from this character's drop data.
    /// </summary>
    private void _MakeTreasure()
    {
        TreasureManager treasureManager = TELRIRELMainController.Instance.Dungeon.CurrentRoom.GetTreasureManager();
        bool addFestivalReward = ((CharAttr.Boss > 1) || (CharAttr.Boss == -1)) && TELRIRELMainController.Instance.IsFinalRoom;

        if (treasureManager != null)
        {
            treasureManager.transform.position = Position;
            treasureManager.transform.forward = Face;
            treasureManager.transform.localScale = Vector3.one;
            treasureManager.dropInfos.Clear();
        }
        else
        {
            treasureManager = CharMaker.InitTreasure(new GameObject("New_TreasureManager")
            {
                transform =
                {
                    position = Position,
                    forward = Face
                }
            });
        }
        TELRIRELMainController.Instance.DropDataManager.GetDropsInfoByObject(this, ref treasureManager.dropInfos);
        treasureManager.Init(false, addFestivalReward, CampType.PcCamp, TreasureManager.TreasureManagerType.NORMAL);

        if (!treasureManager.enabled)
        {
            treasureManager.enabled = true;
        }
    }

    /// <summary>
    /// On the first call, every renderer's shared materials are copied so the originals stay
    /// untouched. Non-ghost copies switch to the dead material's shader, and their rim colour and
    /// width, read before the switch, are written back. Ghost copies get a black outline. Every
    /// copy gets the dissolve texture and starts at _Amount 0.
    /// </summary>
    void DeadMaterial()
    {
        if (dissolvers.Count == 0)
        {
            for (int rendererCount = 0; rendererCount < renderable.renderers.Count; ++rendererCount)
            {
                Material[] mOriginMaterials = renderable.renderers[rendererCount].sharedMaterials;
                Material[] mDissolvers = new Material[mOriginMaterials.Length];
                for (int materialCount = 0; materialCount < mOriginMaterials.Length; ++materialCount)
                {
                    Color m_RimColor = Color.black;
                    float m_RimWidth = 0f;
                    mDissolvers[materialCount] = new Material(mOriginMaterials[materialCount]);
                    Material material = mDissolvers[materialCount];
                    if (material.HasProperty("_RimColor"))
                    {
                        m_RimColor = material.GetColor("_RimColor");
                    }
                    if (material.HasProperty("_RimWidth"))
                    {
                        m_RimWidth = material.GetFloat("_RimWidth");
                    }
                    if (material.shader != ShaderSettings.ghostShader)
                    {
                        Renderable.ChangeShaderTo(Scene3D.Scene3DInstance.DeadMaterial.shader, material);
                    }
                    else
                    {
                        if (material.HasProperty("_OutlineColor"))
                        {
                            material.SetColor("_OutlineColor", Color.black);
                        }
                    }
                    if (material.HasProperty("_RimColor"))
                    {
                        material.SetColor("_RimColor", m_RimColor);
                    }
                    if (material.HasProperty("_RimWidth"))
                    {
                        material.SetFloat("_RimWidth", m_RimWidth);
                    }
                    if (material.HasProperty("_DissolveSrc"))
                    {
                        material.SetTexture("_DissolveSrc", Scene3D.Scene3DInstance.DeadMaterial.GetTexture("_DissolveSrc"));
                    }
                    if (material.HasProperty("_Amount"))
                    {
                        material.SetFloat("_Amount", 0f);
                    }
                    mDissolvers[materialCount] = material;
                }
                dissolvers.Add(mDissolvers);
            }
        }
        // The swap happens only if the renderer count still matches the cached arrays; otherwise
        // doingDissolver stays false and Update never finishes the dissolve.
        if (dissolvers.Count == renderable.renderers.Count)
        {
            for (int rendererCount = 0; rendererCount < renderable.renderers.Count; ++rendererCount)
            {
                renderable.renderers[rendererCount].sharedMaterials = dissolvers[rendererCount];
            }
            doingDissolver = true;
        }
        ResetDeadMaterialAmount();

        if (Singleton<Option>.Instance.sfxEnabled)
        {
            CharAnimation.CreateCharacterPoolSFX("ID_monster_dissolve_fire", Game.ETransformType.Parent, AnimationHandler.ESFXType.Other);
        }
    }

    /// <summary>
    /// Writes the same amount into every cached dissolve material that has _Amount; it does nothing
    /// before DeadMaterial has built the cache.
    /// </summary>
    void SetDeadMaterialAmount(float amount)
    {
        for (int iRendererGroup = 0, Count = dissolvers.Count; iRendererGroup < Count; ++iRendererGroup)
        {
            foreach (Material material in dissolvers[iRendererGroup])
            {
                if (material.HasProperty("_Amount"))
                {
                    material.SetFloat("_Amount", amount);
                }
            }
        }
    }

    void ResetDeadMaterialAmount()
    {
        fDissolveTime = 0;
        SetDeadMaterialAmount(0);
    }

    /// <summary>
    /// Cancels any pending FadeSelf so a minion's fade timer cannot fire again. It then unregisters
    /// from the summoner, hides the shadow and delays the pool return by fDeadTime seconds.
    /// </summary>
    void _DestorySelf(float fDeadTime)
    {
        CancelInvoke("FadeSelf");
        if (summoner != null)
        {
            summoner.Influence.UnRegisterMinion(this);
        }
        ShowSimpleShadow(false);
        Invoke("DestroyGameObject", fDeadTime);
    }
    /// <summary>
    /// The object is not destroyed. Its pose, SFX and sound effects are released, the component is
    /// disabled and returned to NewObjectPool, and it is removed from the controller manager.
    /// </summary>
    void DestroyGameObject()
    {
        CustomBscPoseManager.Instance.Close(this);
        DoDead();
        CharAnimation.ReleaseSFXs();
        CharAnimation.ReleaseSEs();
        enabled = false;
        NewObjectPool<NPCController>.Instance.Add(this);
        TELRIRELMainController.Instance.iCtrlManager.RemoveController(this);
    }

    /// <summary>
    /// Moves the blob back under APControl and hides it, so it is not left attached to the hips of
    /// a stopped body.
    /// </summary>
    void DoDead()
    {
        gameObject.layer = LayerMask.NameToLayer("DeathCollide");
        CharAnimation.Stop();
        if (Blob)
        {
            Blob.parent = CharAnimation.APControl;
            Blob.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Null means no shadow mode has been applied yet, so the first call always applies; a repeated
    /// call with the same value does nothing. True turns on cast shadows, the Enemy layer and the
    /// dyeWithShadow shader, and hides the blob. False uses the EnemyUnlight layer and shows the
    /// blob, but leaves the shaders as they are.
    /// </summary>
    private bool? showRealShadow = null;
    public void ShowRealShadow(bool toggle)
    {
        bool? _showRealShadow = showRealShadow;
        if (!_showRealShadow.HasValue || _showRealShadow.Value != toggle)
        {
            showRealShadow = toggle;
            foreach (SkinnedMeshRenderer renderer in renderable.renderers)
            {
                renderer.castShadows = toggle;
                if (toggle && renderer.gameObject.layer != LayerMask.NameToLayer("Enemy"))
                {
                    renderer.gameObject.layer = LayerMask.NameToLayer("Enemy");
                }
                else if (!toggle && renderer.gameObject.layer != LayerMask.NameToLayer("EnemyUnlight"))
                {
                    renderer.gameObject.layer = LayerMask.NameToLayer("EnemyUnlight");
                }
                if (toggle)
                {
                    foreach (Material material in renderer.sharedMaterials)
                    {
                        Renderable.ChangeShaderTo(ShaderSettings.dyeWithShadow , material);
                    }
                }
            }
            ShowSimpleShadow(!toggle);
        }
    }

    /// <summary>
    /// Toggles both the blob object and its MeshRenderer, and keeps it on the Enemy layer.
    /// </summary>
    private void ShowSimpleShadow(bool inShow)
    {
        if (Blob)
        {
            Blob.gameObject.SetActive(inShow);
            Blob.gameObject.layer = LayerMask.NameToLayer("Enemy");
            Blob.GetComponent<MeshRenderer>().enabled = inShow;
        }
    }

    /// <summary>
    /// With a positive rotation rate, the turn this frame is min(angle, rate) × deltaTime ×
    /// animation speed. For a 90° gap, rate 180, dt 0.02 and speed 1, that is a 1.8° turn. ViewMode
    /// 1 caps the angle at 5 instead, and any other case snaps to dir; a zero dir or disabled
    /// facing leaves Face unchanged.
    /// </summary>
    override public void LookTarget(Vector3 dir)
    {
        if (dir == Vector3.zero)
        {
            return;
        }
        if (!EnabledFace)
        {
            return;
        }
        float RotPerSec = CharAnimation.RotateAnglePerSec;
        if (RotPerSec > 0f)
        {
            float angles = Vector3.Angle(Face, dir);
            float rotThatFrame = Mathf.Clamp(angles, -RotPerSec, RotPerSec) * Time.deltaTime * CharAnimation.AnimationSpeed;
            Face = Vector3.RotateTowards(Face, dir, rotThatFrame * Mathf.Deg2Rad, 0f);
        }
        else if (CharAttr.ViewMode == 1)
        {
            float angles = Vector3.Angle(Face, dir);
            float rotThatFrame = Mathf.Clamp(angles, -5f, 5f) * Time.deltaTime * CharAnimation.AnimationSpeed;
            Face = Vector3.RotateTowards(Face, dir, rotThatFrame * Mathf.Deg2Rad, 0f);
        }
        else
        {
            Face = dir;
        }
        return;
    }
    public void DoStopMove()
    {
        movable.DoStopMove();
    }

    /// <summary>
    /// Sends synthetic damage through InterAct so the normal hit and death path, including loot and
    /// dissolve, runs.
    /// </summary>
    public void KillSelf()
    {
        InterActiveInfo dmgInfo = FightingFomula.DestoryMinionInfo(this);
        InterAct(dmgInfo);
    }

    public void FadeSelf()
    {
        _DestorySelf(0f);
    }

    /// <summary>
    /// Attr2 is the lifetime in seconds and 0 means none. StringAttr1 "Kill" dies through KillSelf
    /// and "Fade" leaves through FadeSelf; other strings set no timer.
    /// </summary>
    private void SetMinionLifeTime(FightEffect fEffect)
    {
        int lifeTime = fEffect.Attr2;
        if (lifeTime == 0)
        {
            return;
        }
        switch (fEffect.StringAttr1)
        {
            case "Kill":
                Invoke("KillSelf", lifeTime);
                break;
            case "Fade":
                Invoke("FadeSelf", lifeTime);
                break;
        }
    }
    /// <summary>
    /// Only a "Clone" effect copies the summoner's attributes using the effect's Value.
    /// </summary>
    private void SetMinionAttr(FightEffect fEffect, CharController summoner)
    {
        if (fEffect.StringAttr2 != "Clone")
        {
            return;
        }
        CharAttr.InitCloneAttr(summoner.CharAttr, fEffect.Value);
    }

    /// <summary>
    /// Stores the summoner before the lifetime and attributes are set, so a later _DestorySelf can
    /// unregister from it.
    /// </summary>
    public void InitMinion(FightEffect fEffect, CharController summoner)
    {
        this.summoner = summoner;
        SetMinionLifeTime(fEffect);
        SetMinionAttr(fEffect, summoner);
    }
    
    // 準備掉落物資訊
    public void MakeGoblinTreasure()
    {
        // Drops a type 1 treasure only for Boss 4 and only after PrepareGoblinTreasure has armed
        // the flag; the flag is cleared before the drop.
        if (CharAttr.Boss != 4)
        {
            return;
        }
        if (!intoGoblinMoveDrop)
        {
            return;
        }
        intoGoblinMoveDrop = false;
        _MakeGoblinTreasure(1);
    }
    public void PrepareGoblinTreasure()
    {
        if (CharAttr.Boss != 4)
        {
            return;
        }
        // Arms the next drop only while the animation reports that a move drop is allowed.
        if (!CharAnimation.CanGoblinMoveDrop)
        {
            return;
        }
        intoGoblinMoveDrop = true;
    }

    /// <summary>
    /// Resets the AI only when the given controller is its target or its priority scene object.
    /// </summary>
    public override void ClearAITarget(IController iCtrl)
    {
        if ((AI.Target == iCtrl) || (AI.PrioritySceneObject == iCtrl))
        {
            AI.Reset();
        }
        return;
    }

    /// <summary>
    /// Passes the warning straight to the AI; AI must already be set by ResetData.
    /// </summary>
    public override void AddAIWarning(ref AIWarning.Data warningData)
    {
        AI.AddWarningData(ref warningData);
    }
    #endregion Function
}
