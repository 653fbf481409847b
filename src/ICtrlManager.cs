using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps every controller of a scene, one list per EICtrlType, the teams, and the two camp groups
/// (everything that fights for the PC camp or for the enemy camp) with their instance IDs.
/// </summary>
public class ICtrlManager
{
    public Scene3D main;

    public List<IController>[] m_Controllers = new List<IController>[(int)EICtrlType.Count];

    /// <summary>
    /// Instance IDs of the camp groups, indexed by Game.ControllerTag.
    /// </summary>
    public BetterList<int>[] m_ControllerInstanceIDs = new BetterList<int>[] { new BetterList<int>(), new BetterList<int>() };

    /// <summary>
    /// The heroes under the player's command.
    /// </summary>
    public List<IController> PCTeam = new List<IController>();
    public List<IController> PcCampGroup = new List<IController>();
    public List<IController> EnemyCampGroup = new List<IController>();

    /// <summary>
    /// Scratch list that callers fill and clear themselves.
    /// </summary>
    public List<IController> Temporary = new List<IController>();

    public ICtrlManager(Scene3D main)
    {
        this.main = main;
        for (int i = 0; i < m_Controllers.Length; ++i)
        {
            m_Controllers[i] = new List<IController>();
        }
    }

    public List<IController> Monster { get { return m_Controllers[(int)EICtrlType.Monster]; } }
    public List<IController> MonsterMinion { get { return m_Controllers[(int)EICtrlType.MonsterMinion]; } }
    public List<IController> DObjects { get { return m_Controllers[(int)EICtrlType.DObjects]; } }
    public List<IController> Chest { get { return m_Controllers[(int)EICtrlType.Chest]; } }
    public List<IController> Treasure { get { return m_Controllers[(int)EICtrlType.Treasure]; } }
    public List<IController> CanBeAttackTrap { get { return m_Controllers[(int)EICtrlType.CanBeAttackTrap]; } }
    public List<IController> PCMonster { get { return m_Controllers[(int)EICtrlType.PCMonster]; } }
    public List<IController> PCMonsterMinion { get { return m_Controllers[(int)EICtrlType.PCMonsterMinion]; } }
    public List<IController> PlayerTeam { get { return m_Controllers[(int)EICtrlType.Player]; } }
    public List<IController> PcMinion { get { return m_Controllers[(int)EICtrlType.PCMinion]; } }
    public List<IController> FriendTeam { get { return m_Controllers[(int)EICtrlType.Friend]; } }
    public List<IController> FriendMinion { get { return m_Controllers[(int)EICtrlType.FriendMinion]; } }
    public List<IController> EnemyTeam { get { return m_Controllers[(int)EICtrlType.Enemy]; } }
    public List<IController> EnemyMinion { get { return m_Controllers[(int)EICtrlType.EnemyMinion]; } }
    public List<IController> Mines { get { return m_Controllers[(int)EICtrlType.Mine]; } }

    public BetterList<int> PcCampGroupInstanceIDs { get { return m_ControllerInstanceIDs[(int)Game.ControllerTag.PcController]; } }
    public BetterList<int> EnemyCampGroupInstanceIDs { get { return m_ControllerInstanceIDs[(int)Game.ControllerTag.EnemyController]; } }

    /// <summary>
    /// Kinds that take part in the fight and so belong to a camp group.
    /// </summary>
    static bool IsFighter(EICtrlType type)
    {
        switch (type)
        {
            case EICtrlType.Monster:
            case EICtrlType.MonsterMinion:
            case EICtrlType.CanBeAttackTrap:
            case EICtrlType.PCMonster:
            case EICtrlType.PCMonsterMinion:
            case EICtrlType.Player:
            case EICtrlType.PCMinion:
            case EICtrlType.Friend:
            case EICtrlType.FriendMinion:
            case EICtrlType.Enemy:
            case EICtrlType.EnemyMinion:
                return true;
            default:
                return false;
        }
    }

    public void AddController(IController ctrl)
    {
        if (ctrl == null || ctrl.eICtrlType == EICtrlType.None)
            return;
        List<IController> list = m_Controllers[(int)ctrl.eICtrlType];
        if (!list.Contains(ctrl))
        {
            list.Add(ctrl);
        }
        if (ctrl.eICtrlType == EICtrlType.Player && !PCTeam.Contains(ctrl))
        {
            PCTeam.Add(ctrl);
        }
        if (IsFighter(ctrl.eICtrlType))
        {
            CampGroupAddItem(ctrl);
        }
    }

    public void RemoveController(IController ctrl)
    {
        if (ctrl == null)
            return;
        // A fallen hero stays in his team, where the leader's change and the revives find him; he
        // leaves only his camp's group.
        bool fallenHero = ctrl.IsDead && (ctrl.eICtrlType == EICtrlType.Player || ctrl.eICtrlType == EICtrlType.Friend || ctrl.eICtrlType == EICtrlType.Enemy);
        if (!fallenHero)
        {
            for (int i = 0; i < m_Controllers.Length; ++i)
            {
                m_Controllers[i].Remove(ctrl);
            }
            PCTeam.Remove(ctrl);
        }
        CampGroupRemoveItem(ctrl);
    }

    /// <summary>
    /// Empties the player's hero list.
    /// </summary>
    public void RemovePCTeam()
    {
        PCTeam.Clear();
    }

    /// <summary>
    /// Puts the controller in its camp's group, once.
    /// </summary>
    public void CampGroupAddItem(IController ctrl)
    {
        List<IController> group;
        BetterList<int> ids;
        if (!TryGetCampGroup(ctrl.Camp, out group, out ids))
            return;
        if (group.Contains(ctrl))
            return;
        group.Add(ctrl);
        ids.Add(ctrl.gameObject.GetInstanceID());
    }

    void CampGroupRemoveItem(IController ctrl)
    {
        RemoveFromGroup(PcCampGroup, PcCampGroupInstanceIDs, ctrl);
        RemoveFromGroup(EnemyCampGroup, EnemyCampGroupInstanceIDs, ctrl);
    }

    static void RemoveFromGroup(List<IController> group, BetterList<int> ids, IController ctrl)
    {
        int index = group.IndexOf(ctrl);
        if (index < 0)
            return;
        group.RemoveAt(index);
        if (index < ids.size)
        {
            ids.RemoveAt(index);
        }
    }

    bool TryGetCampGroup(CampType camp, out List<IController> group, out BetterList<int> ids)
    {
        switch (camp)
        {
            case CampType.PcCamp:
                group = PcCampGroup;
                ids = PcCampGroupInstanceIDs;
                return true;
            case CampType.EnemyCamp:
                group = EnemyCampGroup;
                ids = EnemyCampGroupInstanceIDs;
                return true;
            default:
                group = null;
                ids = null;
                return false;
        }
    }

    /// <summary>
    /// The camp group of the given camp when sameCamp is true, otherwise the opposing one. Null
    /// for a camp that has no group.
    /// </summary>
    public List<IController> GetGroupByCamp(CampType camp, bool sameCamp)
    {
        switch (camp)
        {
            case CampType.PcCamp:
                return sameCamp ? PcCampGroup : EnemyCampGroup;
            case CampType.EnemyCamp:
                return sameCamp ? EnemyCampGroup : PcCampGroup;
            default:
                return null;
        }
    }

    /// <summary>
    /// Drops iCtrl from the AI targets of every fighter.
    /// </summary>
    public void ClearAITarget(IController iCtrl)
    {
        ClearAITarget(PcCampGroup, iCtrl);
        ClearAITarget(EnemyCampGroup, iCtrl);
    }

    static void ClearAITarget(List<IController> group, IController iCtrl)
    {
        for (int i = group.Count - 1; i >= 0; --i)
        {
            group[i].ClearAITarget(iCtrl);
        }
    }

    /// <summary>
    /// Warns every fighter of the opposing camp of an attack coming from the given camp.
    /// </summary>
    public void AddAIWarning(CampType camp, ref AIWarning.Data data)
    {
        List<IController> group = GetGroupByCamp(camp, false);
        if (group == null)
            return;
        for (int i = group.Count - 1; i >= 0; --i)
        {
            group[i].AddAIWarning(ref data);
        }
    }

    /// <summary>
    /// Adds the heal balls on the ground that the camp may pick to list.
    /// </summary>
    public void AddHealBall(List<IController> list, CampType camp)
    {
        List<IController> treasures = Treasure;
        for (int i = 0; i < treasures.Count; ++i)
        {
            TreasureObject treasure = treasures[i] as TreasureObject;
            if (treasure != null && treasure.Camp == camp && treasure.CanInterAct)
            {
                list.Add(treasure);
            }
        }
    }

    /// <summary>
    /// Adds the chests that can still be opened to list.
    /// </summary>
    public void AddChest(List<IController> list)
    {
        List<IController> chests = Chest;
        for (int i = 0; i < chests.Count; ++i)
        {
            if (chests[i].CanInterAct)
            {
                list.Add(chests[i]);
            }
        }
    }

    /// <summary>
    /// The average position of the group, or Vector3.zero for an empty group.
    /// </summary>
    public Vector3 GetCenter(List<IController> group)
    {
        if (group == null || group.Count == 0)
            return Vector3.zero;
        Vector3 sum = Vector3.zero;
        for (int i = 0; i < group.Count; ++i)
        {
            sum += group[i].Position;
        }
        return sum / group.Count;
    }

    /// <summary>
    /// The character whose game object is go, searched in the camp's group, or in both groups for
    /// CampType.None. Null when none matches.
    /// </summary>
    public CharController GetCharController(GameObject go, CampType camp)
    {
        int id = go.GetInstanceID();
        if (camp != CampType.EnemyCamp)
        {
            CharController ctrl = Find(PcCampGroup, id);
            if (ctrl != null)
                return ctrl;
        }
        if (camp != CampType.PcCamp)
        {
            return Find(EnemyCampGroup, id);
        }
        return null;
    }

    static CharController Find(List<IController> group, int instanceID)
    {
        for (int i = 0; i < group.Count; ++i)
        {
            if (group[i].gameObject.GetInstanceID() == instanceID)
                return group[i] as CharController;
        }
        return null;
    }
}
