/*
 * Keeps playing legacy animations moving while the game is paused by time scale but not by the UI,
 * by advancing each playing state with unscaled time.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationOnPause : MonoBehaviour
{
    private List<AnimationState> states;

    private void Awake()
    {
        // The states are gathered once here, so clips added later are never advanced.
        states = new List<AnimationState>();
        foreach (AnimationState state in animation)
        {
            states.Add(state);
        }
    }


    private void Update()
    {
        if (Time.timeScale == 0 && !PauseController.Instance.UIPause)
        {
            for (int i = 0; i < states.Count; ++i)
            {
                AnimationState state = states[i];
                if (!animation.IsPlaying(state.name)) continue;
                state.time += Time.unscaledDeltaTime;
            }
        }
    }
}
