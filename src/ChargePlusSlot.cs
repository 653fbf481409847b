/*
 * Holds the Inspector-assigned parts of one charge reward row: an item-slot grid, content, value
 * and max labels, and a button with its sprite and label. It also keeps hidden defaults for two
 * colours and two button sprite names. It declares data only and has no methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChargePlusSlot : MonoBehaviour
{
    public GameObject showgo;
    public UIGrid m_grid;
    public UILabel m_content;
    public UILabel m_value;
    public UILabel m_max;
    public UIButton m_btn;
    public UISprite m_btnSprite;
    public UILabel m_btnLabel;
    public UILabel notBtnLabel;
    [HideInInspector]
    public int ChargeID;
    [HideInInspector]
    public Color m_closeColor = new Color(0f/255f, 255f/255f, 23f/255f);
    [HideInInspector]
    public Color m_notFullTargetColor = new Color(0f/255f, 234f/255f, 1f);
    public GameObject itemPrefab;
    public List<ItemSlot> m_itemSoltList = new List<ItemSlot>();
    [HideInInspector]
    public string getBtnSprite = "ID_button_p01";

    [HideInInspector]
    public string goBtnSprite = "ID_button_p03";
    
}
