/*
 * Value types for a dungeon map: each room has an ID, a position and a list of exits. Each exit
 * may name a target room, a target exit and a connect ID.
 */
using UnityEngine;
using System.Collections.Generic;

public struct MapRoomExit
{
    public string ExitID;
    public Vector3 vPos;

    public string TargetRoomID;
    public string TargetExitID;
    public int ConnectID;

    /// <summary>
    /// IDs start empty and ConnectID starts at zero.
    /// </summary>
    public MapRoomExit(Vector3 pos)
    {
        ExitID = string.Empty;
        vPos = pos;

        TargetRoomID = string.Empty;
        TargetExitID = string.Empty;
        ConnectID = 0;
    }
}

public struct MapRoom
{
    public string RoomID;
    public Vector3 vPos;
    public List<MapRoomExit> Exit;

    public MapRoom(Vector3 pos, string roomID, List<MapRoomExit> exit)
    {
        RoomID = roomID;
        vPos = pos;
        // The list is stored by reference, so copies of this struct share one exit list.
        Exit = exit;
    }
}
