/*
 * Fills one hero card on the arena loading screen: hero name, level, stars, rank, portrait prefab,
 * player name, guild details and a loading label. SetHero either empties the card for a null hero
 * or fills it, and then applies the computer-opponent look if asked. SetLoading updates the
 * percentage, or blanks it for computer cards. Show and Hide toggle the whole card through self.
 */
using UnityEngine;

public class UIBlock_ARAM_Hero : MonoBehaviour {
    public GameObject self;
    public UIPanel charpanel;
    public UITexture HeroTexture;
    public UISprite Sp_HeroFrame1;
    public UISprite Sp_HeroFrame2;
    public UISprite Sp_TopBlack; //文字背景图
    public UILabel Lb_HeroName;
    public UILabel Lb_HeroLevel;
    public UISprite Sp_HeroStar;
    public UISprite Sp_StarBlack; //星级背景
    public UILabel Lb_Heroaddtiongrade;
    public UILabel Lb_PlayerName;
    public UILabel Lb_GuildName;
    public UITexture GuildTexture;
    public UISprite Sp_GuildFrame;
    public UISprite Sp_TopLine;
    public UILabel Lb_loading;
    private string HeroPath = "UILocal/Prefabs/HeroTexture/";
    private string resoursepath = "Texture/Icon/";

    /// <summary>
    /// GuildFrame defaults to iconframe_1_1 when omitted. isComputer is applied after both
    /// branches, so it overrides the player name, guild name, level and stars set before it.
    /// </summary>
    public void SetHero(Hero _hero, string PlayerName, string GuildName, string GuildIcon, 
        string GuildFrame = "iconframe_1_1", bool isComputer = false) {
        // With no hero, texts and textures are emptied, the background strips are hidden and the
        // frames fall back to their zero-star sprites.
        if (_hero == null) {
            //角色名字、等级、星级升阶
            Lb_HeroName.text = string.Empty;
            Lb_HeroLevel.text = string.Empty;
            Sp_HeroStar.height = 0;
            Lb_Heroaddtiongrade.text = Hero.GetHeroRankText(0); ;
            if (HeroTexture != null) {
                HeroTexture.mainTexture = null;
            }
            Sp_HeroFrame1.spriteName = Hero.GetHeroStarTextureName(0);
            Sp_HeroFrame2.spriteName = Hero.GetHeroStarTopRightName(0);
            Lb_GuildName.text = string.Empty;
            GuildTexture.mainTexture = null;
            Lb_PlayerName.text = string.Empty;
            Sp_GuildFrame.spriteName = string.Empty;
            Lb_loading.gameObject.SetActiveSafe(false);
            Sp_TopBlack.gameObject.SetActiveSafe(false);
            Sp_StarBlack.gameObject.SetActiveSafe(false);
            Sp_TopLine.gameObject.SetActiveSafe(false);
        }
        else {
            //角色名字、等级、星级升阶
            Lb_HeroName.text = _hero.ColorNamePlus(true, true);
            Lb_HeroLevel.text = "Lv: " + _hero.m_iLevel.ToString();
            Sp_HeroStar.spriteName = Hero.GetHeroStarSpriteName(_hero.m_iStar);
            // The star strip grows 50 per star, so 3 stars give a height of 150.
            Sp_HeroStar.height = 50 * _hero.Star;
            Lb_Heroaddtiongrade.text = Hero.GetHeroRankText(_hero.m_iRank);

            // With m_iNowskin 0 the portrait prefab is named by hero ID, otherwise by skin ID,
            // both ending in _ARAM. If the prefab is missing, nothing is added to charpanel.
            GameObject tempGb = null;
            //角色像素图
            if (_hero.m_iNowskin == 0) {
                tempGb = Resources.Load(HeroPath + _hero.m_iHeroID.ToString() + "_ARAM") as GameObject;
            }
            else {
                tempGb = Resources.Load(HeroPath + _hero.m_iNowskin.ToString() + "_ARAM") as GameObject;
            }

            if (tempGb != null) {
                tempGb.SetActiveSafe(true);
                Transform tt = tempGb.transform;
                // The prefab's local position and scale are copied onto the instance, because
                // AddChild resets the child's transform.
                GameObject GO = NGUITools.AddChild(charpanel.gameObject, tempGb);
                GO.transform.localPosition = tt.localPosition;
                GO.transform.localScale = tt.localScale;
            }

            Sp_HeroFrame1.spriteName = Hero.GetHeroStarTextureName(_hero.m_iStar);
            Sp_HeroFrame2.spriteName = Hero.GetHeroStarTopRightName(_hero.m_iStar);
            // A guild name that is empty, or that already equals the localized UI20722 text, shows
            // UI20722. The guild and loading labels are then moved to x 0, keeping their y.
            if (GuildName == string.Empty || GuildName == Localization.Get("UI20722"))
            {
                Lb_GuildName.text = Localization.Get("UI20722");
                Lb_GuildName.transform.localPosition = new Vector3(0, Lb_GuildName.transform.localPosition.y);
                Lb_loading.transform.localPosition = new Vector3(0, Lb_loading.transform.localPosition.y);
            }
            else
            {
                Lb_GuildName.text = GuildName;
            }
             
            // The guild icon is loaded from Texture/Icon/ by name, and the frame sprite is set
            // directly from GuildFrame.
            GuildTexture.mainTexture = Resources.Load(resoursepath + GuildIcon) as Texture;
            Lb_PlayerName.text = PlayerName;
            Sp_GuildFrame.spriteName = GuildFrame;
        }
        // A computer card shows UI20272 as the player name with a gradient, moves the loading
        // label to (6, -280), hides the guild name and blanks the level and stars.
        if (isComputer) {
            Lb_PlayerName.text = Localization.Get("UI20272");
            Lb_PlayerName.applyGradient = true;
            Lb_PlayerName.gradientTop = new Color(255f, 174f, 174f, 255f);
            Lb_PlayerName.gradientBottom = new Color(255f, 0f, 0f, 255f);
            Lb_loading.transform.localPosition = new Vector3(6, -280);
            Lb_GuildName.gameObject.SetActiveSafe(false);
            Lb_HeroLevel.text = string.Empty;
            Sp_HeroStar.height = 0;
        } 
    }

    /// <summary>
    /// number is shown as a percent, so 100 gives "100%"; a computer card gets the same blanked and
    /// moved layout as in SetHero.
    /// </summary>
    public void SetLoading(int number, bool isComputer = false) {
        if (isComputer) {
            Lb_loading.transform.localPosition = new Vector3(6, -280);
            Lb_loading.text = string.Empty;
            Lb_GuildName.text = string.Empty;
            Lb_GuildName.gameObject.SetActiveSafe(false);
        }
        else {
            Lb_loading.text = number.ToString() + "%";
        }
    }

    public void Show() {
        self.SetActiveSafe(true);
    }

    public void Hide() {
        self.SetActiveSafe(false);
    }
}
