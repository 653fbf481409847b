using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The host's side of a networked battle. It keeps the team each client sent (hero data by the
/// client's IP) and the characters made for them, so the fight starts only when every member of
/// every other team stands in the scene.
/// </summary>
public class NetworkServerMain : MonoBehaviour, NetworkMain
{
    static NetworkServerMain m_Instance = null;
    public static NetworkServerMain Instance { get { return m_Instance; } }

    public NetworkController netCtrl;
    public bool debug;

    /// <summary>
    /// Called with each remote player character the host makes from a client's team.
    /// </summary>
    public Action<PCController> SyncEnemyPlayer;

    GameObject _NetworkCharacterCollector;

    Dictionary<string, List<Hero>> m_Teams = new Dictionary<string, List<Hero>>();
    Dictionary<string, List<GameObject>> m_TeamMembers = new Dictionary<string, List<GameObject>>();
    HashSet<string> m_DungeonCreated = new HashSet<string>();

    public bool WaitServerPlayBeforeFighting { get; set; }

    public GameObject NetworkCharacterCollector
    {
        get
        {
            if (_NetworkCharacterCollector == null)
            {
                _NetworkCharacterCollector = new GameObject("NetworkCharacterCollector");
            }

            return _NetworkCharacterCollector;
        }
    }

    void Awake()
    {
        m_Instance = this;
        netCtrl = Singleton<NetworkController>.Instance;
        netCtrl.StartNetworkMain(this);
    }

    void OnDestroy()
    {
        if (m_Instance == this)
            m_Instance = null;
    }

    /// <summary>
    /// The hero of the client at ip that wears this model and pose, or null.
    /// </summary>
    public Hero FindHeroData(string ip, string modelName, int poseID, int wingID)
    {
        List<Hero> team;
        if (!m_Teams.TryGetValue(ip, out team))
            return null;

        foreach (Hero hero in team)
        {
            if (hero.m_HeroData.m_sModelName == modelName && hero.m_HeroData.m_iPoseID == poseID)
                return hero;
        }
        return null;
    }

    public void AddTeamMember(string ip, GameObject instance)
    {
        List<GameObject> members;
        if (!m_TeamMembers.TryGetValue(ip, out members))
        {
            members = new List<GameObject>();
            m_TeamMembers.Add(ip, members);
        }
        members.Add(instance);
    }

    /// <summary>
    /// True when as many characters stand for each client as its team has heroes.
    /// </summary>
    public bool AllOtherMemberCreated()
    {
        foreach (KeyValuePair<string, List<Hero>> team in m_Teams)
        {
            List<GameObject> members;
            if (!m_TeamMembers.TryGetValue(team.Key, out members) || members.Count < team.Value.Count)
                return false;
        }
        return true;
    }

    #region NetworkMain
    /// <summary>
    /// The host chose the level: each client is told to load it.
    /// </summary>
    public void StartLoadGame(int levelID, string dungeonID, string roomID, string exitID)
    {
        m_DungeonCreated.Clear();
        netCtrl.SendStartLoadGameData(levelID, dungeonID, roomID, exitID);
    }

    /// <summary>
    /// A client has built its dungeon; once every connected client has, and each team stands in
    /// the scene, the fight starts.
    /// </summary>
    public void OnOtherDungeonCreated(NetworkMessageInfo info)
    {
        m_DungeonCreated.Add(info.sender.ipAddress);
        if (m_DungeonCreated.Count >= Network.connections.Length && AllOtherMemberCreated())
        {
            StartFighting();
        }
    }

    /// <summary>
    /// Starts the fight on every client and releases their cameras.
    /// </summary>
    public void StartFighting()
    {
        netCtrl.SendStartFighting();
        netCtrl.SendReleaseCamera();
        WaitServerPlayBeforeFighting = true;
    }

    /// <summary>
    /// A client's team: each non-empty string is one hero's data as JSON.
    /// </summary>
    public void GetOtherTeamMessage(string player1, string player2, string player3, NetworkMessageInfo info)
    {
        List<Hero> team = new List<Hero>();
        foreach (string player in new string[] { player1, player2, player3 })
        {
            if (string.IsNullOrEmpty(player))
                continue;
            team.Add(new Hero(MiniJSON.Json.Deserialize(player) as Dictionary<string, object>));
        }
        m_Teams[info.sender.ipAddress] = team;
    }

    public void RemoteMessage(string json, NetworkMessageInfo info)
    {
        if (debug) Debug.Log(string.Format("RemoteMessage: {0}".Colored(NetworkController.ServerColor), json));
    }
    #endregion
}
