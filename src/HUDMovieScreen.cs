using UnityEngine;
using System.Collections;

/// <summary>
/// Letterbox bars of the battle HUD for cut scenes. Show slides them in and Hide out; the action
/// runs when the slide ends.
/// </summary>
public class HUDMovieScreen : MonoBehaviour
{
    /// <summary>
    /// Seconds a slide takes.
    /// </summary>
    public const float SlideTime = 0.5f;

    public void Show(System.Action onFinished)
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(_Slide(true, onFinished));
    }

    public void Hide(System.Action onFinished)
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
            if (onFinished != null)
            {
                onFinished();
            }
            return;
        }
        StopAllCoroutines();
        StartCoroutine(_Slide(false, onFinished));
    }

    IEnumerator _Slide(bool show, System.Action onFinished)
    {
        yield return new WaitForSeconds(SlideTime);
        gameObject.SetActive(show);
        if (onFinished != null)
        {
            onFinished();
        }
    }
}
