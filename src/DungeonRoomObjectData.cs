/*
 * Holds one room object's record: its room, type, ID, camp, transform, gold, heal percent, sounds
 * and state flags. It is built from a layout or save dictionary, from a dropped TreasureObject, or
 * from a bare transform, and ToData writes most of it back with the keys of
 * DungeonRoomObjectDataKey. A key absent on reading leaves the field's default, and ToData leaves
 * out the transform, amount and sound fields while they are still at those defaults. The
 * controller references stay in memory only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class DungeonRoomObjectData
{
    public CampType Camp;
    public string belongToRoomID;  
    /// <summary>
    /// Kept when no ID is given; Same compares against it.
    /// </summary>
    public string ObjectID = "-1"; 
    public string objectType;
    public bool isOpened;
    public bool isInGame = false;
    public bool isCanInterAct;
    /// <summary>
    /// The dictionary constructor keeps this when Pos is absent, and ToData omits the position
    /// while it still equals this value.
    /// </summary>
    public Vector3 position = TELRIRELMainController.OutPosition;
    /// <summary>
    /// Identity equals DefaultRot (0, 0, 0, 1), and Scale's zero equals DefaultSca, so ToData saves
    /// no rotation or scale for a record left at these defaults.
    /// </summary>
    public Quaternion rotation = Quaternion.identity;
    public Vector3 scale = Vector3.zero;
    public int goldAmount;
    public int healPercent;
    public int itemQuality;
    public string DropSound = string.Empty;
    public string QualitySound = string.Empty;
    public string PickSound = string.Empty;
    public float DropSoundTime;
    //# 脚本资源层
    public DObjectController thisRoomDObjController = null;    // thisRoomDObject               //#@缓存MapData,Scene层不可访问
    public ChestController thisRoomChestController = null;    // thisROomChest                 //#@缓存MapData,Scene层不可访问
    /// <summary>
    /// Set only by the TreasureObject constructor.
    /// </summary>
    public TreasureObject thisRoomTreasureController = null;  // (TreasureObject)thisROomItem  //#@缓存MapData,Scene层不可访问

    /// <summary>
    /// A bare record with only its room, type, ID and camp, which defaults to PcCamp.
    /// </summary>
    public DungeonRoomObjectData(string roomID, string ObjectType, string id, CampType camp = CampType.PcCamp)
    {
        belongToRoomID = roomID;
        ObjectID = id;
        objectType = ObjectType;
        Camp = camp;
    }

    /// <summary>
    /// Each field is read only when its key is present. Numbers go through int.Parse and flags
    /// through Convert.ToBoolean of the value's text, so "True" or "False" in any case parse and
    /// other text throws.
    /// </summary>
    public DungeonRoomObjectData(Dictionary<string, object> data)
    {
        if (data.ContainsKey(DungeonRoomObjectDataKey.BelongToRoomID))
            belongToRoomID = data[DungeonRoomObjectDataKey.BelongToRoomID].ToString();
        if (data.ContainsKey(DungeonRoomObjectDataKey.objectType))
            objectType = data[DungeonRoomObjectDataKey.objectType].ToString();
        if (data.ContainsKey(DungeonRoomObjectDataKey.ObjectID))
            ObjectID = data[DungeonRoomObjectDataKey.ObjectID].ToString();

        if (data.ContainsKey(DungeonRoomObjectDataKey.Position))
            position = DungeonEditor.LoadVector3Data(DungeonRoomObjectDataKey.Position, data);
        if (data.ContainsKey(DungeonRoomObjectDataKey.Rotation))
            rotation = DungeonEditor.LoadQuaternionData(DungeonRoomObjectDataKey.Rotation, data);
        if (data.ContainsKey(DungeonRoomObjectDataKey.Scale))
            scale = DungeonEditor.LoadVector3Data(DungeonRoomObjectDataKey.Scale, data);
        if (data.ContainsKey(DungeonRoomObjectDataKey.GoldAmount))
            goldAmount = int.Parse(data[DungeonRoomObjectDataKey.GoldAmount].ToString());
        if (data.ContainsKey(DungeonRoomObjectDataKey.HealPercent))
            healPercent = int.Parse(data[DungeonRoomObjectDataKey.HealPercent].ToString());
        if (data.ContainsKey(DungeonRoomObjectDataKey.IsOpened))
            isOpened = Convert.ToBoolean(data[DungeonRoomObjectDataKey.IsOpened].ToString());
        if (data.ContainsKey(DungeonRoomObjectDataKey.IsInGame))
            isInGame = Convert.ToBoolean(data[DungeonRoomObjectDataKey.IsInGame].ToString());
        if (data.ContainsKey(DungeonRoomObjectDataKey.IsCanInterAct))
            isCanInterAct = Convert.ToBoolean(data[DungeonRoomObjectDataKey.IsCanInterAct].ToString());
        if (data.ContainsKey(DungeonRoomObjectDataKey.Camp))
        {
            string camp = data[DungeonRoomObjectDataKey.Camp].ToString();
            // Only the exact texts EnemyCamp and PcCamp map to those camps; any other text gives
            // None, and an absent key leaves Camp unset.
            switch (camp)
            {
                case "EnemyCamp":
                    Camp = CampType.EnemyCamp;
                    break;
                case "PcCamp":
                    Camp = CampType.PcCamp;
                    break;
                default:
                    Camp = CampType.None;
                    break;
            }
        }

        if (data.ContainsKey(DungeonRoomObjectDataKey.DropSoundName))
            DropSound = (data[DungeonRoomObjectDataKey.DropSoundName].ToString());
        if (data.ContainsKey(DungeonRoomObjectDataKey.QualitySoundName))
            QualitySound = (data[DungeonRoomObjectDataKey.QualitySoundName].ToString());
        if (data.ContainsKey(DungeonRoomObjectDataKey.PickSoundName))
            PickSound = (data[DungeonRoomObjectDataKey.PickSoundName].ToString());
    }

    /// <summary>
    /// A snapshot of a dropped TreasureObject: its type is HealBall or TreasureObject, its world
    /// transform, gold, heal percent, sounds and drop sound time are copied, and the object itself
    /// is kept.
    /// </summary>
    public DungeonRoomObjectData(string roomID, string itemID, TreasureObject tObject, bool isHealBall, CampType camp)
    {
        belongToRoomID = roomID;
        ObjectID = itemID;
        objectType = isHealBall ? "HealBall" : "TreasureObject";

        position = tObject.transform.position;
        rotation = tObject.transform.rotation;
        scale = tObject.transform.localScale;
        goldAmount = tObject.gold;
        healPercent = tObject.healBallPercent;

        thisRoomTreasureController = tObject;

        Camp = camp;
        DropSound = tObject.DropSound;
        QualitySound = tObject.QualitySound;
        PickSound = tObject.PickSound;
        this.DropSoundTime = tObject.DropSoundTime;
    }

    /// <summary>
    /// As above but from a bare transform, with no gold, heal percent, sounds or controller.
    /// </summary>
    public DungeonRoomObjectData(string roomID, string itemID, Transform tObject, bool isHealBall, CampType camp = CampType.PcCamp)
    {
        belongToRoomID = roomID;
        ObjectID = itemID;
        objectType = isHealBall ? "HealBall" : "TreasureObject";

        position = tObject.position;
        rotation = tObject.rotation;
        scale = tObject.localScale;

        thisRoomTreasureController = null;
 
        Camp = camp;
    }

    /// <summary>
    /// Ordinal string equality of the IDs.
    /// </summary>
    public bool Same(string id)
    {
        if (ObjectID == id)
        {
            return true;
        }
        return false;
    }

    public void UpdateTransform(Transform Object)
    {
        position = Object.position;
        rotation = Object.rotation;
        scale = Object.localScale;
    }

    /// <summary>
    /// Takes the local position and rotation in place of the world ones; both update methods take
    /// the local scale.
    /// </summary>
    public void UpdateLocalTransform(Transform Object)
    {
        position = Object.localPosition;
        rotation = Object.localRotation;
        scale = Object.localScale;
    }

    #region Generate data for saving in xml
    /// <summary>
    /// Get data for saving in xml
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, object> ToData()
    {
        // Room, type, ID, the three flags and the camp are always written. itemQuality and
        // DropSoundTime are never written. The camp goes in as the enum value, which the
        // dictionary constructor reads back through its text.
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add(DungeonRoomObjectDataKey.BelongToRoomID, belongToRoomID);
        data.Add(DungeonRoomObjectDataKey.objectType, objectType);
        data.Add(DungeonRoomObjectDataKey.ObjectID, ObjectID);

        if (position != TELRIRELMainController.OutPosition)
            DungeonEditor.SaveVector3Data(position, DungeonRoomObjectDataKey.Position, ref data);
        if (rotation != DungeonRoomObjectDataKey.DefaultRot)
            DungeonEditor.SaveQuaternionData(rotation, DungeonRoomObjectDataKey.Rotation, ref data);
        if (scale != DungeonRoomObjectDataKey.DefaultSca)
            DungeonEditor.SaveVector3Data(scale, DungeonRoomObjectDataKey.Scale, ref data);

        if (goldAmount > 0)
            data.Add(DungeonRoomObjectDataKey.GoldAmount, goldAmount);
        if (healPercent > 0)
            data.Add(DungeonRoomObjectDataKey.HealPercent, healPercent);

        if (!String.IsNullOrEmpty(DropSound))
            data.Add(DungeonRoomObjectDataKey.DropSoundName, DropSound);
        if (!String.IsNullOrEmpty(QualitySound))
            data.Add(DungeonRoomObjectDataKey.QualitySoundName, QualitySound);
        if (!String.IsNullOrEmpty(PickSound))
            data.Add(DungeonRoomObjectDataKey.PickSoundName, PickSound);

        data.Add(DungeonRoomObjectDataKey.IsOpened, isOpened);
        data.Add(DungeonRoomObjectDataKey.IsInGame, isInGame);
        data.Add(DungeonRoomObjectDataKey.IsCanInterAct, isCanInterAct);
        data.Add(DungeonRoomObjectDataKey.Camp, Camp);
        return data;
    }
    #endregion
}
