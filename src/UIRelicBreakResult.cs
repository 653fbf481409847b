/// <summary>
/// Popup that shows the coin amount passed to init as plain text and closes on its button or on
/// undo.
/// </summary>
public class UIRelicBreakResult : CUIWindow
{
	public UIButton closeBtn;

	public UILabel coin;

	public override void Initialize()
	{
		this.closeBtn.onClick.Add(new EventDelegate(delegate()
		{
			this.OnUndo();
		}));
	}

	public void init(int getMoney)
	{
		this.coin.text = getMoney.ToString();
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/Relic/UIRelicBreakResult";
	}

	public override bool OnUndo()
	{
		this.OnClose();
		return true;
	}
}
