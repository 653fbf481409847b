/*
 * Saves and loads a placed room monster as a string-keyed dictionary holding the object name as
 * its monster ID, an integer key and the world positions of the object and its model. Both methods
 * use the shared key names, so the output of ToData can feed InputData.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoomDefaultMonsterDataKey
{
	public static readonly string MonsterID = "MonsterID";
	public static readonly string Key = "Key";
	public static readonly string Pos = "Pos";
	public static readonly string ModelPos = "ModelPos";
}

public class RoomDefaultMonster : MonoBehaviour {

	public GameObject model;

	public int key;

	public Dictionary<string, object> ToData()
	{
		Dictionary<string, object> dataDic = new Dictionary<string, object>();

		dataDic.Add(RoomDefaultMonsterDataKey.MonsterID, gameObject.name);
		dataDic.Add(RoomDefaultMonsterDataKey.Key, key);

		DungeonEditor.SaveVector3Data(transform.position, RoomDefaultMonsterDataKey.Pos, ref dataDic);
		DungeonEditor.SaveVector3Data(model.transform.position, RoomDefaultMonsterDataKey.ModelPos, ref dataDic);

		return dataDic;
	}

	public void InputData(Dictionary<string, object> data)
	{
		if(data == null)
		{
			return ;
		}
		
		gameObject.name = data[RoomDefaultMonsterDataKey.MonsterID] as string;
		// Parsing the ToString text accepts the key whether it was stored as a number or as text;
		// a missing entry throws.
		key = int.Parse(data[RoomDefaultMonsterDataKey.Key].ToString());

		transform.position = DungeonEditor.LoadVector3Data(RoomDefaultMonsterDataKey.Pos, data);
		// Set after the root so the model lands at its saved world position even if moving the
		// root shifted it.
		model.transform.position = DungeonEditor.LoadVector3Data(RoomDefaultMonsterDataKey.ModelPos, data);
	}
}
