/*
 * Saves a dungeon trap's settings into a string-keyed dictionary and restores them from it, adding
 * the trap fields on top of the base object's data. ToData writes every trap field, plus the
 * trigger box center and size when TrapController finds a trigger box on the object. InputData
 * reads back whichever keys are present, parsing each value from its string form. CopyData takes
 * settings and collider bounds from another trap.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class DungeonTrap : DungeonObject
{
    public int canBeAttackIndex;                                //可被攻擊物件索引
    public bool canBeAttack;                                    //此陷阱/物件是否可被攻擊
    public int monsterID;                                        //觸發怪物 ID (TrapMonster)
    public CampType camp;
    public TrapController.EAttackMode eAttackMode;
    public float delayTime;
    public int atkCount;
    public float perTime;

    /// <summary>
    /// The base data is built first and the trap keys are added to it. Dictionary.Add throws on a
    /// key that already exists, so the trap keys must not match any key the base class writes.
    /// </summary>
    public override Dictionary<string, object> ToData()
    {
        var data = base.ToData();
        data.Add(DungeonTrapDataKey.CanBeAttackIndex, canBeAttackIndex);
        data.Add(DungeonTrapDataKey.CanBeAttack, canBeAttack);
        data.Add(DungeonTrapDataKey.MonsterID, monsterID);
        data.Add(DungeonTrapDataKey.Camp, camp);
        data.Add(DungeonTrapDataKey.AttackMode, eAttackMode);
        data.Add(DungeonTrapDataKey.DelayTime, delayTime);
        data.Add(DungeonTrapDataKey.AtkCount, atkCount);
        data.Add(DungeonTrapDataKey.perTime, perTime);

        // The trigger box is optional. Without one, no collider keys are written, and InputData
        // then has nothing to apply.
        var boxcollider = TrapController.GetTriggerBox(gameObject);
        if (boxcollider)
        {
            DungeonEditor.SaveVector3Data(boxcollider.center, DungeonTrapDataKey.BoxColliderCenter, ref data);
            DungeonEditor.SaveVector3Data(boxcollider.size, DungeonTrapDataKey.BoxColliderSize, ref data);
        }

        return data;
    }

    /// <summary>
    /// Every key is optional, and a missing key leaves its field unchanged. Values go through
    /// ToString before parsing, so a boxed long 3 or a string "3" both give 3. A malformed value
    /// throws and ends the load, leaving the earlier fields already assigned.
    /// </summary>
    public override void InputData(Dictionary<string, object> data)
    {
        base.InputData(data);
        if (data.ContainsKey(DungeonTrapDataKey.CanBeAttackIndex))
        {
            canBeAttackIndex = int.Parse(data[DungeonTrapDataKey.CanBeAttackIndex].ToString());
        }
        if (data.ContainsKey(DungeonTrapDataKey.CanBeAttack))
        {
            canBeAttack = bool.Parse(data[DungeonTrapDataKey.CanBeAttack].ToString());
        }

        if (data.ContainsKey(DungeonTrapDataKey.MonsterID))
        {
            monsterID = int.Parse(data[DungeonTrapDataKey.MonsterID].ToString());
        }

        if (data.ContainsKey(DungeonTrapDataKey.Camp))
        {
            // Enum.Parse accepts either the member name or its numeric text, so both forms a
            // serializer might produce load the same camp.
            camp = (CampType)Enum.Parse(typeof(CampType), data[DungeonTrapDataKey.Camp].ToString());
        }
        if (data.ContainsKey(DungeonTrapDataKey.AttackMode))
        {
            eAttackMode = (TrapController.EAttackMode)Enum.Parse(typeof(TrapController.EAttackMode), data[DungeonTrapDataKey.AttackMode].ToString());
        }
        if (data.ContainsKey(DungeonTrapDataKey.DelayTime))
        {
            delayTime = float.Parse(data[DungeonTrapDataKey.DelayTime].ToString());
        }
        if (data.ContainsKey(DungeonTrapDataKey.AtkCount))
        {
            atkCount = int.Parse(data[DungeonTrapDataKey.AtkCount].ToString());
        }
        if (data.ContainsKey(DungeonTrapDataKey.perTime))
        {
            perTime = float.Parse(data[DungeonTrapDataKey.perTime].ToString());
        }
        // Collider keys are applied only when this object has a trigger box; otherwise they are
        // ignored.
        var boxcollider = TrapController.GetTriggerBox(gameObject);
        if (boxcollider)
        {
            if (data.ContainsKey(DungeonTrapDataKey.BoxColliderCenter))
            {
                boxcollider.center = DungeonEditor.LoadVector3Data(DungeonTrapDataKey.BoxColliderCenter, data);
            }

            if (data.ContainsKey(DungeonTrapDataKey.BoxColliderSize))
            {
                boxcollider.size = DungeonEditor.LoadVector3Data(DungeonTrapDataKey.BoxColliderSize, data);
            }
        }
    }

    /// <summary>
    /// The base fields are copied first, then the trap fields.
    /// </summary>
    public void CopyData(DungeonTrap other)
    {
        base.CopyData(other);

        this.canBeAttack = other.canBeAttack;
        this.monsterID = other.monsterID;
        this.camp = other.camp;
        this.eAttackMode = other.eAttackMode;
        this.delayTime = other.delayTime;
        this.atkCount = other.atkCount;
        this.perTime = other.perTime;

        // This lookup uses GetComponent directly instead of TrapController.GetTriggerBox. Bounds
        // are copied only when this object has a BoxCollider.
        var boxcollider = this.GetComponent<BoxCollider>();
        var otherbox = other.GetComponent<BoxCollider>();

        if (boxcollider)
        {
            boxcollider.center = otherbox.center;
            boxcollider.size = otherbox.size;
        }
    }
}
