/*
 * Holds scene references for a guild rank purchase row: the buy button, labels, both state panels,
 * the guild icon and the rank sprite.
 */
using UnityEngine;

public class UIGuildRankItem : MonoBehaviour
{
    public UIButton _can_Buy_Btn;
    public UILabel _can_Buy_Button_Text;   
    public UILabel _can_NotBuy_Button_text;
    public UILabel _already_Text;
    public UILabel _limit_Text;
    public GameObject _can_Buy_UI;
    public GameObject _Not_Buy_UI;
    public UITexture _guildicon;
    public UISprite _guildrank;
}
