using UnityEngine;

/// <summary>
/// One attribute bonus line of the chess board: attribute name and value.
/// </summary>
public class ChessAttrObject : MonoBehaviour
{
    public void SettingUI(string attrText, float value)
    {
        throw new System.NotImplementedException();
    }
}
