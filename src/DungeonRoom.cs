using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A room of a dungeon: its grid, exits, towers, folders of objects, treasure managers and the
/// state of its enemy waves.
/// </summary>
public class DungeonRoom : MonoBehaviour
{
    public enum SceneDefaultType
    {
        Lobby,
        ARAM
    }

    public string RoomID;
    public GridSystem GridSystem;
    public DungeonRoomExit[] Exits = new DungeonRoomExit[0];
    public List<TrapController> PlayerTowers = new List<TrapController>();
    public List<TrapController> EnemyTowers = new List<TrapController>();
    public GameObject DobjectFolders;
    public GameObject chestFolders;
    public ChestController chestInCtrl;
    public bool hasChestIn;
    public ThunderController thunderCtrl;
    public float DungeonAngle;
    public bool doorOpenEnd;
    public BetterList<TreasureManager> treasureManagers = new BetterList<TreasureManager>();

    public bool IsWaveDone { get; private set; }

    /// <summary>
    /// The room's waves are fought: its exits that lead on open, and the first of them, the entry
    /// aside, is where the team goes next.
    /// </summary>
    public void SetWaveDone()
    {
        IsWaveDone = true;
        TELRIRELMainController main = TELRIRELMainController.Instance;
        main.Dungeon.NextExit = null;
        for (int i = 0; i < Exits.Length; i++)
        {
            if (!Exits[i].hasTarget || Exits[i].ExitID == main.entryExitID)
                continue;
            if (main.Dungeon.NextExit == null)
            {
                main.Dungeon.NextExit = Exits[i];
                main.nextExitID = Exits[i].ExitID;
                main.nextExitTransform = Exits[i].transform;
                main.nextExitPos = Exits[i].TargetPosition;
            }
            main.StartCoroutine(Exits[i].OpenDoor());
        }
    }

    /// <summary>
    /// Every exit of the room closes its door.
    /// </summary>
    public void CloseDoor()
    {
        for (int i = 0; i < Exits.Length; i++)
        {
            Exits[i].CloseDoor();
        }
    }

    /// <summary>
    /// How near the line from the camera to the centre a wall hides.
    /// </summary>
    const float HideWallReach = 2f;

    /// <summary>
    /// The room's walls (its renderers on the HideWall layer) that stand between the main camera and
    /// the centre are hidden, the others shown.
    /// </summary>
    public void ForceHideWall(Vector3 center)
    {
        Camera camera = Scene3D.Scene3DInstance.Camera3D;
        if (camera == null)
            return;
        Vector3 from = camera.transform.position;
        Vector3 line = center - from;
        int wallLayer = LayerMask.NameToLayer("HideWall");
        foreach (Renderer wall in GetComponentsInChildren<Renderer>(true))
        {
            if (wall.gameObject.layer != wallLayer)
                continue;
            Vector3 toWall = wall.transform.position - from;
            float along = line.sqrMagnitude > 0f ? Vector3.Dot(toWall, line) / line.sqrMagnitude : 0f;
            bool between = along > 0f && along < 1f && (toWall - line * along).magnitude < HideWallReach;
            wall.enabled = !between;
        }
    }

    /// <summary>
    /// The room's renderers take their materials again for the options now set (low quality for
    /// Performance); the hide-wall effect then hides the walls before the camera anew.
    /// </summary>
    public void ResetShader(HideWallEffect hideWallEffect)
    {
        Renderable renderable = new Renderable();
        renderable.FindRenderers(gameObject, true, true, Singleton<Option>.Instance.currentModel == Option.Model.Performance);
        renderable.ResetMaterials();
    }

    public void RegisterTreasureManagers(TreasureManager manager)
    {
        if (!treasureManagers.Contains(manager))
        {
            treasureManagers.Add(manager);
        }
    }

    public void UnRegisterTreasureManagers(TreasureManager manager)
    {
        for (int i = treasureManagers.size - 1; i >= 0; --i)
        {
            if (treasureManagers[i] == manager)
            {
                treasureManagers.RemoveAt(i);
            }
        }
    }

    readonly List<TreasureManager> treasureManagerPool = new List<TreasureManager>();

    public void AddTreasureManagerToPool(TreasureManager manager)
    {
        if (!treasureManagerPool.Contains(manager))
        {
            treasureManagerPool.Add(manager);
        }
    }

    /// <summary>
    /// A pooled treasure manager of this room, or null when none is free.
    /// </summary>
    public TreasureManager GetTreasureManager()
    {
        if (treasureManagerPool.Count == 0)
        {
            return null;
        }
        TreasureManager manager = treasureManagerPool[treasureManagerPool.Count - 1];
        treasureManagerPool.RemoveAt(treasureManagerPool.Count - 1);
        return manager;
    }

    /// <summary>
    /// The main PC picks up what every treasure manager of the room has dropped.
    /// </summary>
    public void PickTreasures()
    {
        for (int i = treasureManagers.size - 1; i >= 0; --i)
        {
            treasureManagers[i].PickAllTreasure();
        }
    }

    /// <summary>
    /// Every treasure manager of the room saves the drops it still holds.
    /// </summary>
    public void SaveTreasures(bool treasureFly)
    {
        for (int i = treasureManagers.size - 1; i >= 0; --i)
        {
            treasureManagers[i].SaveAllTreasure(treasureFly);
        }
    }
}
