using UnityEngine;

/// <summary>
/// Shows AdColony's rewarded videos. No ad network is reachable here, so no video is ever shown
/// and no reward is ever given.
/// </summary>
public class AdColonyMediator : CDaemon<AdColonyMediator>
{
    /// <summary>
    /// Plays a video that rewards the player with currency when watched.
    /// </summary>
    public void ShowV4VC()
    {
        Debug.Log("AdColonyMediator: no video ad is available");
    }
}
