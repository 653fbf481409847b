/*
 * Drives one skill button on the gamepad HUD. Initialize attaches callbacks to components from the
 * HUDButton base: cooldown, the have700 buff glow, arrow count and skill-point enabling.
 * ResetSkillIcon swaps in a new FightSkill and rebuilds its icon as NGUI sprites or textures. Each
 * callback reads the main character through Scene3D.Scene3DInstance.MainPCCtrl and does nothing
 * for indices outside 1 to 4. UpdateCD sets cding, which Update700LiftTime reads.
 * SetSkillEffect_Red and SetSkillEffect_Cyan keep the yellow and blue particles from being shown
 * together.
 */
using System;
using UnityEngine;
using MExtensions;

public class HUDPadRapidFire:HUDButton
{
    /// <summary>
    /// Filled by _GetHUDGamePad from the scene's GameUI during Initialize.
    /// </summary>
    public HUDGamepadButton hudGamepadButton;

    public UILabel         ArrowLabel;

    /// <summary>
    /// First child of ArrowLabel; it is active only while the arrow count equals MaxArrow.
    /// </summary>
    private GameObject     arrowMaxEffect;

    /// <summary>
    /// 技能時間
    /// </summary>
    public UILabel         pCDLabel;

    /// <summary>
    /// The UISlider on this same GameObject; SetSlider points its foreground and background widgets
    /// at the current icon widgets.
    /// </summary>
    private UISlider       pCDSlider;
	
    /// <summary>
	/// 黃色特效
	/// </summary>
    [SerializeField]
    private ParticleSystem skillEffect_yellow;

    //藍色是無法象
    [SerializeField]
    private ParticleSystem skillEffect_blue;
    /// <summary>
    /// Created only for skill indices 1 to 3 and toggled by UpdateSkillPoint according to available
    /// skill points.
    /// </summary>
    private HUDButtonComponents skillEnabling = null;
    /// <summary>
    /// Created for every index and enabled at start; callers change it through
    /// SceneToggleButtonEnabled and SceneToggleButtonVisable, and most callbacks stop when it is
    /// both disabled and hidden.
    /// </summary>
    private HUDButtonComponents sceneEnabling = null;
	
    private HUDButtonCD cdComponent   = null;
    private HUDButtonNumber arrowComponent = null;
    /// <summary>
    /// When true, Check700Action is attached to clicks, and the yellow and blue glows are driven by
    /// Update700LiftTime and UpdateCD.
    /// </summary>
    private bool have700 = false;
    /// <summary>
    /// CDTime is the cooldown left and CDTimeFull the full length; UpdateCD turns them into the
    /// slider fill (CDTimeFull - CDTime) / CDTimeFull.
    /// </summary>
    private float CDTime      = 0;
    private float CDTimeFull  = 0;
    /// <summary>
    /// Index into backgroundName: 0 is normal mode, 1 is arrow mode.
    /// </summary>
    private int backgroundIndex = 0;
    private MString m_string;
    private FightSkill currskill;
    /// <summary>
    /// Cooldown left as seen on the previous UpdateCD while have700 is set; used to detect a sudden
    /// drop.
    /// </summary>
    private float currentCDTimer = 0;
    /// <summary>
    /// Longest LifeTimeLimit among the skill's pre-created effects, found by ResetSkillIcon.
    /// </summary>
    private float currentSkillLifeTime = 0;
    private bool cding = false;
    /// <summary>
    /// 0 is the basic attack, 1 to 3 are skills, and 4 shows the dodge cooldown instead of a
    /// skill's.
    /// </summary>
    public int skillIndex = -1;
    private static readonly string[] backgroundName = { "id_hud_011" ,"id_hud_012"};
    public void Initialize(UIPanel parentPanel, int SkillIndex)
    {

        Init(parentPanel, false, true);

        _GetHUDGamePad();
        
        pCDSlider  = this.gameObject.GetComponent<UISlider>();

        // The cooldown display is built only when both maskSprite and pCDLabel exist; otherwise
        // cdComponent stays null and UpdateCD and Update700LiftTime return at once.
        if( maskSprite != null )
        {
            // Reset to 0 first, so ChangeSpriteForArrow applies the first background name and the
            // 208 size.
            backgroundIndex = 0;
            //如果技能index不是0，按鈕要轉一下
            if (SkillIndex != 0)
            {
                ChangeSpriteForArrow();
            }

            if( pCDLabel != null )
            {
                pCDLabel.color = Color.red;

                cdComponent = AddCD(pCDSlider, pCDLabel, foregroundTexture, backgroundTexture, foregroundSprite, backgroundSprite, maskSprite);
                if(cdComponent != null)
                {
                    cdComponent.AddAction( UpdateCD );
                    cdComponent.AddAction( Update700LiftTime );
                }
            }
        }

        if( ArrowLabel != null )
        {
            // ArrowLabel must have at least one child, because GetChild(0) throws otherwise.
            arrowMaxEffect = ArrowLabel.transform.GetChild(0).gameObject;
            
            arrowComponent = AddArrow( ArrowLabel );
            if(arrowComponent != null)
            {
                arrowComponent.AddAction( UpdateArrow );
            }

            if( arrowMaxEffect != null )
            {
                arrowMaxEffect.SetActive(false);
            }
        }


        skillIndex = SkillIndex;

        //0是基本技，不會有下面的東西，所以不要加
        if (skillIndex > 0 && skillIndex<4)
        {
            skillEnabling = AddNewEnablingCtrl();

            if( skillEnabling != null )
            {
                skillEnabling.AddAction( UpdateSkillPoint );
            }
        }
        
        sceneEnabling = AddNewEnablingCtrl();

        if(sceneEnabling != null)
        {
            sceneEnabling.SetEnable(true);
        }
        
	}

	
    protected override void OnDestroy()
	{
        Destroy();
        hudGamepadButton = null;
        pCDLabel = null;
        pCDSlider = null;
        
		// Runs after the base Destroy and after the references are cleared.
		MRelease.ClearAllObjectPoint( this );
	}

    /// <summary>
    /// Applies backgroundName[backgroundIndex] to the mask and to the button's normal sprite, and
    /// sizes the mask 208 square in mode 0 or 230 square in mode 1.
    /// </summary>
    private void ChangeSpriteForArrow()
    {
        maskSprite.spriteName = backgroundName[backgroundIndex];
        uiButton.normalSprite = backgroundName[backgroundIndex];
        int SaveWidth = 208;
        if(backgroundIndex == 1)
        {
            SaveWidth = 230;
        }
        maskSprite.width = SaveWidth;
        maskSprite.height = SaveWidth;
    }
    
	private void _GetHUDGamePad()
	{
		hudGamepadButton = Scene3D.Scene3DInstance.GameUI.m_GamePad;
	}


    //改變技能按鈕的圖示
    /// <summary>
    /// 改變技能按鈕的圖示
    /// </summary>
    /// <param name="fightSkill"></param>
    /// <param name="pc"></param>
    /// <param name="newHave700"></param>
    public void ResetSkillIcon(FightSkill fightSkill, PCController pc, bool newHave700)
    {
        
        // Zeroed so the first UpdateCD after a skill change sees 0 - CDTime, which is negative,
        // and cannot trigger the blue glow.
        currentCDTimer = 0;
        
		bool oldHave700 = have700;
		
        have700 = newHave700;
	
        currskill = fightSkill;

		currentSkillLifeTime = 0.0f;
		// Keeps the pre-created effect with the largest LifeTimeLimit and its EffectID; with
		// limits 1.0 and 3.0 the result is 3.0 and the second ID. Ties keep the first because of
		// the strict comparison. With no pre-created effects the lifetime stays 0, which
		// Update700LiftTime treats as at or below 0.5.
		for (int i = 0, max = currskill.m_FEffects.Count; i < max; ++i)
		{
			FightEffect effect = currskill.m_FEffects[i];
			FightEffect PreCreate = effect.pPreCreateEffect;
        
			if (PreCreate != null)
			{
				if (currentSkillLifeTime < PreCreate.LifeTimeLimit)
				{
					currentSkillLifeTime = PreCreate.LifeTimeLimit;
                
					skillEffectID = PreCreate.EffectID;
				}
			}
		}
        
		
        int iid = currskill.Skill.ID;
		
		// On true to false the click action is removed, and on false to true it is added. In both
		// true cases the yellow glow turns on at once if the main character already has the buff.
		if (oldHave700)
		{
			if ( !have700)
			{
                RemoveClickAction(Check700Action);
			}
			else if (Scene3D.Scene3DInstance.MainPCCtrl.Influence.CheckBuff(skillEffectID))
			{
				SetSkillEffect_Red(true);
			}
		}
		else
		{
			if (have700)
			{
                AddOnClickAction(Check700Action);
				
				if (Scene3D.Scene3DInstance.MainPCCtrl.Influence.CheckBuff(skillEffectID))
				{
					SetSkillEffect_Red(true);
				}
			}
		}
		
        // Reads the icon name from the SkillIcon column of the skill table, with null as the
        // default.
        string iconName =CommonData.Instance.mSkillTable.GetValue<string>(iid, "SkillIcon", null);
        //第一次使用
        bool isCreatCD = false;
        
        GameObject ToDestoryforeground = null;
        GameObject ToDestorybackground = null;

        //有指定Atals
        if( !string.IsNullOrEmpty(pc.skillIconAtlasName) )
        {
            GameObject resObj = (GameObject)Resources.Load(pc.skillIconAtlasName, typeof(GameObject));
            UIAtlas atlas;
            if( resObj != null )
            {
                atlas = resObj.GetComponent<UIAtlas>();
                if(atlas != null)//如果有指定Atals,則使用新UI系統,讀取圖示
                {   //刪除舊的
                    // Only the component is destroyed; its GameObject is kept as the host for the
                    // replacement widget.
                    if(foregroundTexture!=null)
                    {
                        ToDestoryforeground = foregroundTexture.gameObject;
                        
                        //刪除舊的
                        Destroy(foregroundTexture);
                    }
                    if(backgroundTexture!=null)
                    {
                        ToDestorybackground = backgroundTexture.gameObject;
                        
                        //刪除舊的
                        Destroy(backgroundTexture);
                    }
                
                
                    // A replacement is created only when none exists yet and an old widget left a
                    // GameObject to host it. In that case isCreatCD is set so the slider is
                    // rewired. Depth 181 puts the foreground above the background at 180.
                    if( foregroundSprite == null && ToDestoryforeground != null)
                    {
                        foregroundSprite = ToDestoryforeground.AddComponent<UISprite>();
                        foregroundSprite.depth = 181;
                    
                        isCreatCD = true;
                        
                    }
                    
                    if( backgroundSprite == null && ToDestorybackground != null)
                    {
                        backgroundSprite = ToDestorybackground.AddComponent<UISprite>();
                        backgroundSprite.depth = 180;
                    
                        isCreatCD = true;
                    }
                    
                    // Both widgets get the same sprite, so the filled foreground reveals the icon
                    // over the gray background as the cooldown runs.
                    if( foregroundSprite != null && backgroundSprite != null)
                    {
                        SetUISprite(foregroundSprite, atlas, iconName);
                        SetUISprite(backgroundSprite, atlas, iconName);
                    }
                    
                    
                    //設定第一次使用應使用CD表現
                    if(isCreatCD == true)
                    {
                        SetSlider(foregroundSprite, backgroundSprite);
                    }
                    return;
                }
            }
            
        }
        
        {
            //刪除舊的
            if(foregroundSprite!=null)
            {
                ToDestoryforeground = foregroundSprite.gameObject;
                
                Destroy(foregroundSprite);
            }
            if(backgroundSprite!=null)
            {
                ToDestorybackground = backgroundSprite.gameObject;
                
                Destroy(backgroundSprite);
            }
            
            if( foregroundTexture == null && ToDestoryforeground != null)
            {
                foregroundTexture = ToDestoryforeground.AddComponent<UITexture>();
                foregroundTexture.depth = 181;
            
                isCreatCD = true;
            }
            
            if( backgroundTexture == null && ToDestorybackground != null)
            {
                backgroundTexture = ToDestorybackground.AddComponent<UITexture>();
                backgroundTexture.depth = 180;
            
                isCreatCD = true;
            }
        }
        
        
        //------------------------------------------------   
        //沒指定Atals，則使用舊的讀取
        if(m_string == null)
        {
            // Allocated once with capacity 64 and reused for every icon path.
            m_string = new MString(0, 64);
        }
        
        m_string.ClearAppend("Texture/Icon/");
        m_string.Append(iconName);//因應change schema更改
        var texture = (Texture)Resources.Load(m_string.ToString_NoGC(true), typeof(Texture));
        
        // Falls back to the icon_temp folder. If that also fails, the null texture is still
        // assigned.
        if(texture == null)
        {
            m_string.ClearAppend("Texture/Icon/icon_temp/");
            m_string.Append(iconName);//因應change schema更改
        	texture = (Texture)Resources.Load(m_string.ToString_NoGC(true), typeof(Texture));
        }

        if(foregroundTexture != null && backgroundTexture != null)
        {
            SetUITexture(foregroundTexture, texture);
            SetUITexture(backgroundTexture, texture);
        }

        //設定第一次使用應使用CD表現
        if(isCreatCD == true)
        {
            SetSlider(foregroundTexture, backgroundTexture);
        }
    }
    
    /// <summary>
    /// Filled type with invert is what lets the slider draw the cooldown sweep; icons are forced to
    /// 94 by 94.
    /// </summary>
    private void SetUISprite(UISprite sprite, UIAtlas atlas, string textureName)
    {
        sprite.type = UIBasicSprite.Type.Filled;
        sprite.invert = true;
        
        sprite.atlas = atlas;
        sprite.spriteName = textureName;
        sprite.width = 94;
        sprite.height = 94;
    }
    
    
    private void SetUITexture(UITexture uitex, Texture tex)
    {
        uitex.type = UIBasicSprite.Type.Filled;
        uitex.invert = true;
        
        uitex.mainTexture = tex;

        uitex.width = 94;
        uitex.height = 94;
    }
    
    
    private void SetSlider(UIWidget foreground, UIWidget background)
    {
        pCDSlider.foregroundWidget = foreground;

        // Color.gray has a red channel of 0.5, so a background already tinted is not assigned
        // again.
        if(background.color.r != 0.5f)
        {
            background.color = Color.gray;
        }

        pCDSlider.backgroundWidget = background;
    }

    /// <summary>
    /// 測試877m有沒有700CD
    /// </summary>
	private void Update700LiftTime()
	{    
		if (Scene3D.Scene3DInstance.MainPCCtrl == null || Scene3D.Scene3DInstance.MainPCCtrl.Influence == null)
		{
			return;
		}
			
		if (cdComponent == null)    //沒有放700即使後面的消失
        {
        	return;
        }
        if (!have700 ||
			currentSkillLifeTime <= 0.5f ||
			(skillIndex <= 0 || skillIndex > 4) ||
			(!sceneEnabling.Enable && !sceneEnabling.Visable) ||
			_skillEffect_cyan == true ||
			cding == true)
		{
            if (_skillEffect_red)
            {
    			SetSkillEffect_Red(false);
            }

			return;
		}

		if (Scene3D.Scene3DInstance.MainPCCtrl.Influence.CheckBuff(skillEffectID))
		{
            //最近700時間要加上現在的時間(目的為了不要每秒檢查)
			if (currentSkillLifeTimer < 0 || currentSkillLifeTimer < PauseController.Instance.CtrlTime)
			{
                currentSkillLifeTimer = PauseController.Instance.CtrlTime + currentSkillLifeTime;
				SetSkillEffect_Red (true);
			}
		}
		else
		{
			SetSkillEffect_Red (false);
			
			// Minus one marks no deadline, so the next time the buff appears the yellow glow
			// starts immediately.
			currentSkillLifeTimer = -1;
		}
    }


	private void Check700Action()
	{
	}

    /// <summary>
    /// 確認
    /// </summary>
    /// <returns></returns>
	private bool isPlayingThisSkill()
	{
		CharController mainPC = TELRIRELMainController.Instance.MainPC;

		//沒在使用技能
		if (mainPC.CharAnimation.IsPlayingSkill == false)
		{
			return false;
		}

		//有在使用技能,但不是這個技能
		switch(skillIndex)
		{
		case 1:
			return (mainPC.CharAnimation.PlayingAnimationID == AnimationHandler.AnimationID.SKILL_01);
		case 2:
			return (mainPC.CharAnimation.PlayingAnimationID == AnimationHandler.AnimationID.SKILL_02);
		case 3:
    		return (mainPC.CharAnimation.PlayingAnimationID == AnimationHandler.AnimationID.SKILL_03);
		default:
			break;
		}

		return false;
	}


    /// <summary>
    /// 更新CD
    /// </summary>
	private void UpdateCD()
	{
		if (cdComponent == null || Scene3D.Scene3DInstance.MainPCCtrl == null)
		{
			return;
		}
        
		if (skillIndex <= 0 || skillIndex > 4)
		{
			return;
		}

		if (!sceneEnabling.Enable && !sceneEnabling.Visable)
		{
			return;
		}

		//有對CD做判斷
		cding = true;
		if (skillIndex == 4)
		{
			if (Scene3D.Scene3DInstance.MainPCCtrl.IsDodgeCD == true)
			{
				CDTime = Scene3D.Scene3DInstance.MainPCCtrl.DodgeCDTimeLeft;
				CDTimeFull = 2.0f;
			}
			else
			{
				cding = false;
			}
		}
		else if (currskill != null)
		{
			if (currskill.IsCoolDowning)
			{
                CDTime = currskill.CurrentCoolDownLeft;

                if (have700)
                {
                    // With have700 set and the effective time speed above 0.5, a drop of more than
                    // 0.15 since the last call shows the blue glow. For example, 5.0 followed by
                    // 4.8 is a drop of 0.2.
                    if (Time.timeScale * PauseController.Instance.TimeFlowSpeed > 0.5f)
                    {
                        if (currentCDTimer - CDTime > 0.15f)
                        {
                            SetSkillEffect_Cyan(true);
                        }
                    }

                    currentCDTimer = CDTime;
                }
				CDTimeFull = currskill.CoolDown;
			}
			else
			{
				cding = false;
                
                if (_skillEffect_cyan)
                {
                    SetSkillEffect_Cyan(false);
                }
			}
		}

        if (cding)
        {
            // The label rounds up by truncating CDTime + 1, so 2.3 shows 3 and 0.4 shows 1. With a
            // full length of 10 and 2.3 left, the fill is 0.77.
            cdComponent.SetCD((int)(CDTime+1.0f), (CDTimeFull - CDTime) / CDTimeFull);
        }
        else
        {
            currentCDTimer = 0;

            cdComponent.ResetCD();
        }
    }


    /// <summary>
    /// 箭更新
    /// </summary>
	private void UpdateArrow()
	{
		if (arrowComponent == null || Scene3D.Scene3DInstance.MainPCCtrl == null || Scene3D.Scene3DInstance.MainPCCtrl.CharAttr == null)
		{
			return;
		}

		if (skillIndex <= 0 || skillIndex > 4)
		{
			return;
		}

		if (!sceneEnabling.Enable && !sceneEnabling.Visable)
		{
			return;
		}

		// Reads currskill.ArrowCost, so ResetSkillIcon must have set a skill by the time a
		// character with arrows is present.
		if (Scene3D.Scene3DInstance.MainPCCtrl.CharAttr.MaxArrow > 0 && currskill.ArrowCost > 0)
		{
            bool isChangeToArrowMode = false;

            if(backgroundIndex != 1)
            {
                backgroundIndex = 1;
                isChangeToArrowMode = true;

                ChangeSpriteForArrow();
            }

			int saveArrow = Scene3D.Scene3DInstance.MainPCCtrl.CharAttr.Arrow;
            if(saveArrow == Scene3D.Scene3DInstance.MainPCCtrl.CharAttr.MaxArrow)
            {
				if (arrowMaxEffect != null && arrowMaxEffect.activeSelf == false)
				{
					arrowMaxEffect.SetActive(true);
				}
            }
			else
			{
				if (arrowMaxEffect != null && arrowMaxEffect.activeSelf == true)
				{
					arrowMaxEffect.SetActive(false);
				}
			}
            
			if (saveArrow != arrowComponent.labelNumber || isChangeToArrowMode == true)
			{
				arrowComponent.SetNumber(saveArrow, Color.clear);
				if (arrowComponent.labelNumber > 0)
				{
					arrowComponent.SetEnable(true);
				}
				else
				{
					arrowComponent.SetEnable(false);
				}
			}
		}
		else
		{
            if(backgroundIndex != 0)
            {
                backgroundIndex = 0;
                ChangeSpriteForArrow();
            }

			if (arrowMaxEffect != null && arrowMaxEffect.activeSelf == true)
			{
				arrowMaxEffect.SetActive(false);
			}

			arrowComponent.SetHide();

            if(arrowComponent.Enable == false)
            {
                arrowComponent.SetEnable(true);
            }
		}

	}

    /// <summary>
    /// 技能值
    /// </summary>
	private void UpdateSkillPoint()
	{
		if (Scene3D.Scene3DInstance.MainPCCtrl == null)
		{
			return;
		}

		skillEnabling.SetEnable(Scene3D.Scene3DInstance.MainPCCtrl.SkillPointIsEnoughForThisSkill(skillIndex));

		if (sceneEnabling.Enable) //場景的可用性為true時才檢測
		{
			SetForegroundColor(skillEnabling.Enable ? Color.white : Color.gray);
		}
	}
    
    
    public void SceneToggleButtonEnabled(bool yes)
    {
        sceneEnabling.SetEnable(yes);

        SetForegroundColor(sceneEnabling.Enable == true?Color.white:Color.gray);
    }

    public void SceneToggleButtonVisable(bool yes)
    {
        sceneEnabling.SetVisable(yes);
    }

    public HUDButtonComponents GetSceneEnabling()
    {
        return sceneEnabling;
    }

    private bool _skillEffect_red = false;
    private bool _skillEffect_cyan = false;

    /// <summary>
    /// EffectID of the pre-created effect chosen in ResetSkillIcon, checked as a buff on the main
    /// character; -1 until a skill is set.
    /// </summary>
    private int skillEffectID = -1;
    /// <summary>
    /// Deadline in PauseController CtrlTime for reasserting the yellow glow, or -1 for none.
    /// </summary>
    private float currentSkillLifeTimer = -1;

    /// <summary>
    /// Acts only when the state changes and the yellow particle exists. Turning it on first turns
    /// the blue one off, and _skillEffect_red records the yellow particle's state.
    /// </summary>
    public void SetSkillEffect_Red(bool yes)
    {
        if (skillEffect_yellow == null)
            return;

        if (_skillEffect_red != yes)
        {
            if (yes == true && _skillEffect_cyan == true)
            {
                SetSkillEffect_Cyan(false);
            }

            _skillEffect_red = yes;

            skillEffect_yellow.gameObject.SetActive(_skillEffect_red);
        }
        
    }

    /// <summary>
    /// Mirrors SetSkillEffect_Red. The two calls into each other cannot loop, because each one only
    /// switches the other off when the other is on.
    /// </summary>
    public void SetSkillEffect_Cyan(bool yes)
    {
        if (skillEffect_blue == null)
            return;

        if (_skillEffect_cyan != yes)
        {
            if (yes == true && _skillEffect_red == true)
            {
                SetSkillEffect_Red(false);     
            }

            _skillEffect_cyan = yes;
            
            skillEffect_blue.gameObject.SetActive(_skillEffect_cyan);
        }
        
    }
}
