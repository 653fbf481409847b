using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Editor settings of a buff item spawner placed in a dungeon room.
/// </summary>
public class DungeonBuffItemCreater : MonoBehaviour
{
    public List<int> buffItemIDs = new List<int>();
    public int waitingTime;
}
