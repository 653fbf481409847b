using UnityEngine;

/// <summary>
/// Short keys of a room object's record. Saved data uses these exact strings, so changing one stops
/// existing records from loading.
/// </summary>
public struct DungeonRoomObjectDataKey
{
    public static readonly string BelongToRoomID = "BRID";
    public static readonly string objectType = "Otp";
    public static readonly string ObjectID = "OID";
    public static readonly string Position = "Pos";
    public static readonly string Rotation = "Rot";
    public static readonly string Scale = "sca";
    public static readonly string GoldAmount = "GA";
    public static readonly string HealPercent = "HP";
    public static readonly string IsOpened = "Opd";
    public static readonly string IsInGame = "IG";
    public static readonly string IsCanInterAct = "CI";
    public static readonly string Camp = "CAMP";
    public static readonly string DropSoundName = "DSN";
    public static readonly string QualitySoundName = "QSN";
    public static readonly string PickSoundName = "PSN";

    public static readonly Quaternion DefaultRot = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
    /// <summary>
    /// Matches the zero default of scale, so an unset scale is left out on save.
    /// </summary>
    public static readonly Vector3 DefaultSca = Vector3.zero;
}

public struct DungeonTrapDataKey
{
    /// <summary>
    /// Saved records use these strings exactly as written.
    /// </summary>
    public static readonly string CanBeAttackIndex = "CanBeAttackaIndex";
    public static readonly string CanBeAttack = "CanBeAttacka";

    public static readonly string MonsterID = "MonsterID";
    public static readonly string Camp = "Camp";
    public static readonly string AttackMode = "AttackMode";
    public static readonly string DelayTime = "DelayTime";
    public static readonly string AtkCount = "atkCount";
    public static readonly string perTime = "PerTime";
    public static readonly string BoxColliderCenter = "BoxColliderCenter";
    public static readonly string BoxColliderSize = "BoxColliderSize";
}

/// <summary>
/// The dungeon of the current scene: its rooms, the room the party is in, the rounds of enemies
/// each room holds, and the moves between rooms.
/// </summary>
public class Dungeon : MonoBehaviour
{
    public enum RoomState
    {
        NONE,
        Waiting,
        ChangingRoom
    }

    public enum BGM
    {
        Win
    }

    public string DungeonID;
    public string EndRoomID;
    public string EndExitID;
    public DungeonRoom CurrentRoom;
    public RoomState State;
    public CutsceneObject.EType eCutsceneType;
    public bool intoGoblinChance;
    public bool IntoGoblineAlreadyShows;
    public bool intoGoblinNow;

    /// <summary>
    /// The exit of the current room that leads on.
    /// </summary>
    public DungeonRoomExit NextExit;
    public System.Collections.Generic.List<Game.RoundInfo> roundInfos = new System.Collections.Generic.List<Game.RoundInfo>();
    public System.Collections.Generic.Dictionary<string, RoomCache> RoomsCaches = new System.Collections.Generic.Dictionary<string, RoomCache>();

    /// <summary>
    /// Builds the dungeon from its saved layout.
    /// </summary>
    public void Init(System.Collections.Generic.Dictionary<string, object> dungeonData, bool fightingScene)
    {
        throw new System.NotImplementedException();
    }

    public void InitDropData()
    {
        throw new System.NotImplementedException();
    }

    public System.Collections.IEnumerator FirstGoToRoom(string roomID, string exitID)
    {
        throw new System.NotImplementedException();
    }

    public System.Collections.IEnumerator GoToDungeonRoom(string roomID, string exitID, System.Action onArrived, DungeonRoom.SceneDefaultType initType, SmoothFollow cameraCtrl, HideWallEffect hideWallEffect, GameObject mainPC, System.Action fillBarAmount)
    {
        throw new System.NotImplementedException();
    }

    public void GoToRoom(string roomID, string exitID, System.Action onArrived)
    {
        throw new System.NotImplementedException();
    }

    public void PlayBGM(BGM bgm)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Index in roundInfos of the room's first round.
    /// </summary>
    public int GetRountStartIndex(string roomID)
    {
        throw new System.NotImplementedException();
    }

    public int GetRoundsCount(string roomID)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Index in roundInfos of the round with this ID, or -1.
    /// </summary>
    public int GetRoundIndex(int roundID)
    {
        return roundInfos.FindIndex(r => r.m_ID == roundID);
    }

    /// <summary>
    /// The round with this ID, or null.
    /// </summary>
    public Game.RoundInfo GetRoundInfo(int roundID)
    {
        int index = GetRoundIndex(roundID);
        return index < 0 ? null : roundInfos[index];
    }
}
