using UnityEngine;

/// <summary>
/// The scene side of a networked battle, as NetworkController hands its RPCs on to it: the
/// client's NetworkClientMain or the host's NetworkServerMain.
/// </summary>
public interface NetworkMain
{
    /// <summary>
    /// Set when the server releases the camera, so the fight can start on this peer.
    /// </summary>
    bool WaitServerPlayBeforeFighting { get; set; }

    void StartLoadGame(int levelID, string dungeonID, string roomID, string exitID);

    void OnOtherDungeonCreated(NetworkMessageInfo info);

    void StartFighting();

    void GetOtherTeamMessage(string player1, string player2, string player3, NetworkMessageInfo info);

    void RemoteMessage(string json, NetworkMessageInfo info);
}
