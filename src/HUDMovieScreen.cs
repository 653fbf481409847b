using UnityEngine;

/// <summary>
/// Letterbox bars of the battle HUD for cut scenes. Show slides them in and Hide out; the action
/// runs when the slide ends.
/// </summary>
public class HUDMovieScreen : MonoBehaviour
{
    public void Show(System.Action onFinished)
    {
        throw new System.NotImplementedException();
    }

    public void Hide(System.Action onFinished)
    {
        throw new System.NotImplementedException();
    }
}
