using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Coroutines that play a clip of a legacy Animation and call back when it is done; the windows
/// run them with StartCoroutine.
/// </summary>
public static class AnimationExtensions
{
    /// <summary>
    /// Plays the clip and waits until it stops, then calls onFinished.
    /// </summary>
    public static IEnumerator PlayWithOptions(this Animation animation, string clipName, Action onFinished = null)
    {
        animation.Play(clipName);
        while (animation.IsPlaying(clipName))
        {
            yield return null;
        }
        if (onFinished != null)
        {
            onFinished();
        }
    }

    /// <summary>
    /// As PlayWithOptions, but fades into the clip.
    /// </summary>
    public static IEnumerator PlayWithOptionsCrossFade(this Animation animation, string clipName, Action onFinished = null)
    {
        animation.CrossFade(clipName);
        while (animation.IsPlaying(clipName))
        {
            yield return null;
        }
        if (onFinished != null)
        {
            onFinished();
        }
    }

    /// <summary>
    /// As PlayWithOptions, for the gacha cards.
    /// </summary>
    public static IEnumerator PlayWithGacha(this Animation animation, string clipName, Action onFinished)
    {
        return PlayWithOptions(animation, clipName, onFinished);
    }

    /// <summary>
    /// Plays the clip and calls onFinished after delay seconds, whether or not the clip has ended.
    /// </summary>
    public static IEnumerator PlayAndDelayCall(this Animation animation, string clipName, float delay, Action onFinished)
    {
        animation.Play(clipName);
        yield return new WaitForSeconds(delay);
        if (onFinished != null)
        {
            onFinished();
        }
    }

    /// <summary>
    /// Plays the clip, calls onDelay after delay seconds and onFinished when the clip has stopped.
    /// </summary>
    public static IEnumerator PlayAndDelayCall(this Animation animation, string clipName, float delay, Action onDelay, Action onFinished)
    {
        animation.Play(clipName);
        yield return new WaitForSeconds(delay);
        if (onDelay != null)
        {
            onDelay();
        }
        while (animation.IsPlaying(clipName))
        {
            yield return null;
        }
        if (onFinished != null)
        {
            onFinished();
        }
    }
}
