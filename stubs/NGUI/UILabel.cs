// Stand-in for NGUI's UILabel: a text widget keeping its text and style; sizes come from NGUIText's plain metrics.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
    }

    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    [SerializeField] protected string mText = "";
    [SerializeField] protected int mFontSize = 16;
    [SerializeField] protected UIFont mFont;

    public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
    public Overflow overflowMethod = Overflow.ShrinkContent;
    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;
    public bool applyGradient = false;
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
    public int spacingX = 0;
    public int spacingY = 0;
    // When set, the text is laid out on unbounded lines instead of wrapping at the label's width.
    public bool DoNotWrapText = false;

    public string text
    {
        get { return mText; }
        set
        {
            mText = value != null ? value : "";
            ProcessText();
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = value; }
    }

    // The font's own size, or the label's size without a bitmap font.
    public int defaultFontSize
    {
        get { return mFont != null ? mFont.defaultSize : mFontSize; }
    }

    // The dynamic font, when the label uses one instead of a bitmap font.
    public Font trueTypeFont;

    public UIFont bitmapFont
    {
        get { return mFont; }
        set { mFont = value; }
    }

    // Hands this label's layout settings to NGUIText, ready for CalculatePrintedSize.
    public void UpdateNGUIText()
    {
        NGUIText.fontSize = mFontSize;
        NGUIText.spacingX = spacingX;
        NGUIText.spacingY = spacingY;
        NGUIText.rectWidth = (DoNotWrapText || overflowMethod == Overflow.ResizeFreely) ? 0 : width;
        NGUIText.rectHeight = height;
        NGUIText.alignment = alignment;
    }

    // Resizes the label to its text as the overflow method asks.
    public void ProcessText()
    {
        if (overflowMethod != Overflow.ResizeFreely && overflowMethod != Overflow.ResizeHeight)
        {
            return;
        }
        UpdateNGUIText();
        Vector2 size = NGUIText.CalculatePrintedSize(mText);
        if (overflowMethod == Overflow.ResizeFreely)
        {
            width = Mathf.CeilToInt(size.x);
        }
        height = Mathf.CeilToInt(size.y);
    }

    public void MarkAsChanged()
    {
        ProcessText();
    }

    // The factor that shrinks the default font size until the text fits the label's height (1 when it fits).
    public float CalculateScale(string content)
    {
        int fs = defaultFontSize;
        UpdateNGUIText();
        NGUIText.fontSize = fs;
        Vector2 size = NGUIText.CalculatePrintedSize(content);
        if (size.y <= height || size.y <= 0f)
        {
            return 1f;
        }
        return height / size.y;
    }
}
