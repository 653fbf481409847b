using UnityEngine;

/// <summary>
/// One hero of the chess board's hero choice; choosing it calls the choice action with its power,
/// hero ID and itself.
/// </summary>
public class ChessBoardChoiceSlot : MonoBehaviour
{
    public void SettingUI(int heroID, int pos, int power, bool showIconFrame, System.Action<int, int, ChessBoardChoiceSlot> onChoice, bool setIcon)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Marks the slot as the chosen one or not.
    /// </summary>
    public void setIconType(bool chosen)
    {
        throw new System.NotImplementedException();
    }
}
