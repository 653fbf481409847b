/*
 * Lists the total chess-board bonus per attribute. It adds one zero entry for each attribute in
 * mChessBoardTable, lets getChessBoardAttr fill them from the current ChessBoardData, and then
 * adds one ChessAttrObject row per entry to the grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIChessBoardAdd : CUIWindow
{
    public UIButton close_Btn;
    public UIGrid grid;
    public GameObject chessAddObject;
    public override void Initialize()
    {

        Dictionary<ItemAttribute, int> AttackAttrbute = new Dictionary<ItemAttribute, int>();        
        foreach(var value in CommonData.Instance.mChessBoardTable.GetIDList())
        {
            // Each table row must map to a distinct ItemAttribute, because Dictionary.Add throws
            // on a duplicate key.
            AttackAttrbute.Add(CommonData.Instance.GetAttrType(CommonData.Instance.mChessBoardTable.GetValue<string>(value,
												"Attribute",null)), 0);  
        }  
        Singleton<MainPlayer>.Instance.ChessBoardList.getChessBoardAttr(Singleton<MainPlayer>.Instance.ChessBoardList.ChessBoardData,ref AttackAttrbute);      
        foreach(var value in AttackAttrbute)
        {  
            int number = 0;        
            var chessAttrObject = NGUITools.AddChild(grid.gameObject,chessAddObject).GetComponent<ChessAttrObject>();
            number = value.Value;
            // Values are divided by 100 for display, so 750 is shown as 7.5.
            chessAttrObject.SettingUI(CommonData.Instance.ChangeItemAttributetoShortText(value.Key),number/100f);
        } 
        close_Btn.onClick.Add(new EventDelegate(() => 
        {
            OnClose();
        }));
        // Reposition lays out the rows once all of them have been added.
        grid.Reposition();
    } 
    public override string GetPath()
    {
        return "UILocal/Prefabs/ChessBoard/UIChessBoardAdd";
    }
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }      
}
