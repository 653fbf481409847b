using UnityEngine;

/// <summary>
/// A number drawn with one sprite per character, such as the win streak.
/// </summary>
public class ChainUISpriteLabel : MonoBehaviour
{
    public void SetText(string text)
    {
        throw new System.NotImplementedException();
    }
}
