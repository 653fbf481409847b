/// <summary>
/// A chessboard rules window that closes from its button or from the back action.
/// </summary>
public class UIChessRule : CUIWindow
{
    public UIButton close_Btn;

    public override void Initialize()
    {
        close_Btn.onClick.Add(new EventDelegate(()=> { OnClose(); }));
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/ChessBoard/UIChessRule";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
