/*
 * Shows a ranking's best hero: the hero name, main-attribute icon, star frame, player and guild,
 * plus a hero card prefab loaded by hero id under an icon panel. SetPlayer takes the player name,
 * the guild and the star of the matching hero from a RankBlock and passes them to SetHero.
 */
using UnityEngine;

public class UIBlock_BestHero : MonoBehaviour {

    GameObject self;
    public UISprite S_Hero_Type;
    public UILabel L_Hero_Name;
    public UILabel L_Hero_Best_Name;
    public UILabel L_PlayerName;
    public UILabel L_Guild;
    public UILabel L_GuildName;
    public UIPanel O_Icon;
    public UISprite S_Hero_Frame;


    GameObject card;

    public void SetHero(int _HeroID, string PlayerName, string GuildName, int HeroStar)
    {
        var HeroSB = CommonData.Instance.mHeroTable.GetValue<string>(_HeroID, "HeroNameID");
        // With no name id in the table, the name labels keep their previous text.
        if (!string.IsNullOrEmpty(HeroSB))
        {
            L_Hero_Name.text = Localization.Get(HeroSB);
            L_Hero_Best_Name.text = Localization.Get("UI147013") + L_Hero_Name.text;
        }
        // A missing attribute falls back to "1", so the sprite name becomes the prefix plus "1".
        var HeroType = CommonData.Instance.mHeroTable.GetValue<string>(_HeroID, "HeroDataMainAttr", "1");
        S_Hero_Type.spriteName = "ID_UI_p3" + HeroType;
        S_Hero_Frame.spriteName = Hero.GetHeroStarTextureName(HeroStar);
        L_PlayerName.text = PlayerName;
        L_Guild.text = Localization.Get("UI147014");
        L_GuildName.text = GuildName;

        // The previous card is destroyed before loading, so with no prefab for the new id the
        // panel ends up empty.
        if (card)
        {
            Destroy(card.gameObject);
        }
        GameObject sb = Resources.Load("UILocal/Prefabs/HeroTexture/P" + _HeroID.ToString(), typeof(GameObject)) as GameObject;

        if (sb != null)
        {
            card = NGUITools.AddChild(O_Icon.gameObject, sb);
            // Copies the prefab's own local transform onto the new instance.
            card.transform.localPosition = sb.transform.localPosition;
            card.transform.localRotation = sb.transform.localRotation;
            card.transform.localScale = sb.transform.localScale;
        }
    }

    public void SetPlayer(int HeroID, RankBlock _block)
    {
        // The block's guild name fills the guild label, and its player's hero of this id picks the
        // star frame (0 for a block with no such hero).
        Hero hero = _block.m_HeroData.Find(h => h.m_iHeroID == HeroID);
        SetHero(HeroID, _block.m_sPlayerName, _block.GuildName, hero != null ? hero.m_iStar : 0);
    }

    public void Show()
    {
        self.gameObject.SetActiveSafe(true);
    }

    public void Hide()
    {
        self.gameObject.SetActiveSafe(false);
    }

}
