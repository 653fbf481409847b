/*
 * Positions and fills a tooltip window that describes either an enemy or an item in battle. setTip
 * first places the window beside the target transform, using the UI camera and the background
 * sprite's size. It then raises the icon panel above the window and builds a head icon or an item
 * slot inside it. The labels are filled from the monster table, the level table and the item data.
 * For enemies with a nonzero levelID, it scales the base stats by the level's force and rates them
 * through GetPowerByKey.
 */
using UnityEngine;
using Game;

public class UIBattleTip : CUIWindow {

    public UILabel          Name            ;
    public UILabel          Content         ;
    public UILabel          ContentNumber   ;
    public UILabel          Tip             ;
    public UILabel          MoneyNumber     ;
    public UISprite         BG              ;
    public GameObject       icon            ;
    /// <summary>
    /// When this is 0, enemy tips show no power number; otherwise it selects the level whose force
    /// scales the enemy's stats.
    /// </summary>
    public int              levelID         ;
    UnityEngine.Camera      uiCamera        ;
    /// <summary>
    /// 0 means the tip is centred horizontally on the target; 1 to 4 pick a corner placement from
    /// the signs of the target's world x and y.
    /// </summary>
    int                     Quadrant        ;
    public enum Icontype
    {
        Enemy,
        Item,
    }

    override public void Initialize()
    {

    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Battle/UITip";
    }


    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    /// <summary>
    /// frame is the size of the target's own frame, so offsets of half the frame plus half the
    /// background keep the tip just outside it. For enemies, id must parse as an int; for items it
    /// is passed to Item unchanged.
    /// </summary>
    public void setTip(Icontype type,string id,Transform tr,Vector3 frame,string EnemyNameID = "",string EnemyTipID="")
    {
        GameObject cameraObj = Singleton<CUIManager>.Instance.GetUICamera();
        if(cameraObj == null)
        {
            // Without a UI camera, the tip is neither placed nor filled.
            return;
        }
        uiCamera = cameraObj.GetComponent<UnityEngine.Camera>();
        int screenwidth = (int)Screen.width;                    
        int screenheight = (int)Screen.height;
        // Converts the background size from UI units to screen pixels by the ratio of the real
        // screen height to the UI manager's height; e.g. a width of 400 with Screen.height 1080
        // and a UI height of 720 gives 600 pixels.
        int width = (int)((float)BG.width * (float)Screen.height / Singleton<CUIManager>.Instance.GetScreenHeight());            
        int height = (int)((float)BG.height * (float)Screen.height / Singleton<CUIManager>.Instance.GetScreenHeight());
        // Case 0 applies when the tip, centred on the target's screen x, fits between 0 and the
        // screen width. Otherwise the signs of the world position decide, and a coordinate of
        // exactly 0 counts as not positive.
        if (uiCamera.WorldToScreenPoint(tr.position).x - width / 2 > 0 &&
            uiCamera.WorldToScreenPoint(tr.position).x + width / 2 < screenwidth)
        {
            Quadrant = 0;
        }
        //第一象限
        else if (tr.position.x > 0 && tr.position.y > 0)
        {
            Quadrant = 1;
        }
        //第二象限
        else if (!(tr.position.x > 0) && tr.position.y > 0)
        {
            Quadrant = 2;
        }
        //第三象限
        else if (!(tr.position.x > 0) && !(tr.position.y > 0))
        {
            Quadrant = 3;
        }
        //第四象限
        else
        {
            Quadrant = 4;
        }
        switch(Quadrant)
        {
            case 1:
                // Quadrant 1 places the tip below-left of the target, 2 below-right, 3 above-right
                // and 4 above-left. Each is offset by half the frame plus half the background, and
                // z is fixed at -1000.
                transform.localPosition = new Vector3(transform.InverseTransformPoint(tr.position).x - frame.x / 2 - BG.width / 2, transform.InverseTransformPoint(tr.position).y - frame.y / 2 - BG.height / 2, -1000);
                break;
            case 2:
                transform.localPosition = new Vector3(transform.InverseTransformPoint(tr.position).x + frame.x / 2 + BG.width / 2, transform.InverseTransformPoint(tr.position).y - frame.y / 2 - BG.height / 2, -1000);
                break;
            case 3:
                transform.localPosition = new Vector3(transform.InverseTransformPoint(tr.position).x + frame.x / 2 + BG.width / 2, transform.InverseTransformPoint(tr.position).y + frame.y / 2 + BG.height / 2, -1000);
                break;
            case 4:
                transform.localPosition = new Vector3(transform.InverseTransformPoint(tr.position).x - frame.x / 2 - BG.width / 2, transform.InverseTransformPoint(tr.position).y + frame.y / 2 + BG.height / 2, -1000);
                break;
            case 0:
                // Puts the tip above the target unless its top would pass the screen height, in
                // which case it goes below.
                if (uiCamera.WorldToScreenPoint(tr.position).y + frame.y / 2 + height > screenheight)
                {
                    transform.localPosition = new Vector3(transform.InverseTransformPoint(tr.position).x, transform.InverseTransformPoint(tr.position).y - frame.y / 2 - BG.height / 2, -1000);
                }
                else
                {
                    transform.localPosition = new Vector3(transform.InverseTransformPoint(tr.position).x, transform.InverseTransformPoint(tr.position).y + frame.y / 2 + BG.height / 2, -1000);
                }
                break;
        }
        // Sets the icon panel one depth above the window so that the head icon or item slot draws
        // over the background.
        icon.GetComponent<UIPanel>().depth = GetComponent<UIPanel>().depth + 1;
        switch (type)
        {
            case Icontype.Enemy:
                GameObject headicon = NGUITools.AddChild(icon, Resources.Load("UILocal/Prefabs/HeadIcon") as GameObject);
                if (headicon != null)
                {
                    headicon.transform.localScale = new Vector3(0.7f, 0.7f);
                    HeadIcon newhead = headicon.GetComponent<HeadIcon>();
                    // The parsed id is mapped to a monster table key, which is used for the head
                    // icon and for the default name and tip texts.
                    int key = Game.MonsterInfo.GetNewMonsterTableKey(int.Parse(id));
                    newhead.Init(HeadIcon.IconType.Enemy, key);
                    Content.text = Localization.Get("UI20011");
                    MoneyNumber.transform.parent.gameObject.SetActiveSafe(false);
                    // A name id of "M0" or a tip id of "0" falls back to the table's Name or Tip
                    // entry; any other id is localized directly.
                    Name.text = Localization.Get(EnemyNameID == "M0" ? CommonData.Instance.mMonsterTable.GetValue<string>(key,"Name", string.Empty): EnemyNameID);
                    Tip.text = Localization.Get(EnemyTipID == "0" ? CommonData.Instance.mMonsterTable.GetValue<string>(key, "Tip", string.Empty) : EnemyTipID);
                    MonsterInfo info = CommonData.Instance.GetMonsterInfo(int.Parse(id));
                    // Disabling the collider stops the head icon from taking clicks inside the
                    // tip.
                    newhead.button.collider.enabled = false;
                    if(levelID != 0)
                    {
                        int force = 0;
                        BattleType battleType = BattleInfo.getLevelBattleType(levelID);
                        // Expedition battles take the force from the expedition manager, indexed
                        // by the current expedition record, instead of from the level table.
                        if (battleType != BattleType.Expedition)
                            force = CommonData.Instance.mLevelTable.GetValue<int>(levelID, "Force", 0);
                        else
                            force = MainPlayer.Instance.expeditionManager.exForce[MainPlayer.Instance.ExpeditionRecord];
                        // Each stat is its base plus growth times force, truncated; e.g. m_Str 10,
                        // m_StrUp 1.5 and force 3 give 10 + 4 = 14.
                        int Str = info.m_Str + (int)(info.m_StrUp * force);
                        int Agi = info.m_Agi + (int)(info.m_AgiUp * force);
                        int Int = info.m_Int + (int)(info.m_IntUp * force);
                        int Vit = info.m_Vit + (int)(info.m_VitUp * force); 
                        int number = (int)GetPowerByKey(Str, Agi, Int, Vit, (ItemAttribute)info.m_eMainAttr);
                        ContentNumber.text = number.ToString();
                    }
                }
                break;
            case Icontype.Item:
                Item item = new Item(id, 1);
                GameObject clone = NGUITools.AddChild(icon, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
                if (clone != null)
                {
                    ItemSlot slot = clone.GetComponent<ItemSlot>();
                    slot.transform.localPosition = Vector3.zero;
                    slot.transform.localScale = new Vector3(0.7f, 0.7f);
                    slot.SetItem(item, false, ItemSlotType.None, true);
                    // Using items hide both the grade badge and the price row; all other items
                    // show their price.
                    if (item.Type == ItemType.UsingItem)
                    {
                        slot.Itemgrade.gameObject.SetActiveSafe(false);
                        MoneyNumber.transform.parent.gameObject.SetActiveSafe(false);
                    }
                    else
                    {
                        MoneyNumber.text = item.Price.ToString();
                    }
                    slot.ItemAmount.gameObject.SetActiveSafe(false);
                    Name.text = item.ColorName;
                    if (item.Type == ItemType.NewEquip || item.Type == ItemType.Equip)
                    {
                        Content.text = Localization.Get("UI20010");
                        ContentNumber.text = item.UseLevel.ToString();
                    }
                    else
                    {
                        Content.gameObject.SetActiveSafe(false);
                        // With the content label hidden, the price row moves to a fixed spot to
                        // fill its place.
                        MoneyNumber.transform.parent.transform.localPosition = new Vector3(-116.1f, 5);
                    }
                    if (item.Type == ItemType.Equip)
                    {
                        Tip.text = item.AttrString(string.Empty, string.Empty, string.Empty, false);
                    }
                    else if (item.Type == ItemType.NewEquip)
                    {
                        // NewEquip ids longer than 10 characters get the plain attribute string.
                        // Shorter ones get a min-max text from MinAttr and MaxAttr, formatted
                        // after the two GetAttrMinorMax calls on the item.
                        if (item.ID.Length > 10)
                        {
                            Tip.text = item.AttrString(string.Empty, string.Empty, string.Empty, false);
                        }
                        else
                        {
                            item.GetAttrMinorMax(0);
                            item.GetAttrMinorMax(0, false);
                            Tip.text = Item.ParseMinMAxAttrString(item.MinAttr, item.MaxAttr, string.Empty, string.Empty, string.Empty, false);
                        }
                    }
                    else
                    {
                        Tip.text = item.EffectInfo;
                    }
                    slot.collider.enabled = false;
                }
                break;
        }
    }

    /// <summary>
    /// Rates stats as six times the sum of all four plus twice the main stat; e.g. Str 10, Agi 20,
    /// Int 5 and Vit 15 with Dex give 50*6 + 40 = 340. Dex maps to Agi, and any other attribute
    /// type adds no bonus.
    /// </summary>
    float GetPowerByKey(int Str, int Agi, int Int, int Vit, ItemAttribute type)
    {
        float ret = 0;
        ret = (Str + Agi + Int + Vit) * 6;
        switch (type)
        {
            case ItemAttribute.Str:
                ret += Str * 2;
                break;
            case ItemAttribute.Dex:
                ret += Agi * 2;
                break;
            case ItemAttribute.Int:
                ret += Int * 2;
                break;
            case ItemAttribute.Vit:
                ret += Vit * 2;
                break;
        }
        return ret;
    }
}
