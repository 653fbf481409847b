/// <summary>
/// One mark found in a text by CommonData.GetSplitDict: an item icon of the given sprite that
/// replaces a name, or a line break.
/// </summary>
public class SplitInfo
{
    public bool m_bChangeLine;
    public int m_iLength;
    public string m_sSpriteName = string.Empty;

    public SplitInfo(int length, string spriteName)
    {
        m_iLength = length;
        m_sSpriteName = spriteName;
    }

    public SplitInfo(bool changeLine, int length)
    {
        m_bChangeLine = changeLine;
        m_iLength = length;
    }
}
