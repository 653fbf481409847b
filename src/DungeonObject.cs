/*
 * ToData writes the transform's world position, world rotation and local scale into a dictionary
 * under the DungeonRoomObjectDataKey names, and InputData reads them back. Both methods are
 * virtual, so a subclass can carry more fields. CopyData takes the same three values straight from
 * another object's transform.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An object placed in a dungeon room by the editor; its record holds its transform.
/// </summary>
public class DungeonObject : MonoBehaviour
{
    public virtual Dictionary<string, object> ToData()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        DungeonEditor.SaveVector3Data(transform.position, DungeonRoomObjectDataKey.Position, ref data);
        DungeonEditor.SaveQuaternionData(transform.rotation, DungeonRoomObjectDataKey.Rotation, ref data);
        DungeonEditor.SaveVector3Data(transform.localScale, DungeonRoomObjectDataKey.Scale, ref data);
        return data;
    }

    public virtual void InputData(Dictionary<string, object> data)
    {
        // Each key is applied only when it is present, so a record that lacks a key leaves that
        // part of the transform as it was.
        if (data.ContainsKey(DungeonRoomObjectDataKey.Position))
            transform.position = DungeonEditor.LoadVector3Data(DungeonRoomObjectDataKey.Position, data);
        if (data.ContainsKey(DungeonRoomObjectDataKey.Rotation))
            transform.rotation = DungeonEditor.LoadQuaternionData(DungeonRoomObjectDataKey.Rotation, data);
        if (data.ContainsKey(DungeonRoomObjectDataKey.Scale))
            transform.localScale = DungeonEditor.LoadVector3Data(DungeonRoomObjectDataKey.Scale, data);
    }

    public void CopyData(DungeonObject other)
    {
        // Position and rotation are copied as world values but scale as a local one, so a copy
        // between objects under differently scaled parents can differ in size.
        transform.position = other.transform.position;
        transform.rotation = other.transform.rotation;
        transform.localScale = other.transform.localScale;
    }
}
