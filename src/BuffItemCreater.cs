/*
 * Keeps one buff item at this object's position: one with a random listed ID spawns at start, a
 * team member within one unit collects it, and after waitingTime seconds of waiting, scaled by the
 * pause time flow, another spawns.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffItemCreater : MonoBehaviour {

	private const int range = 1;

	public List<int> buffItemIDs;
	public int waitingTime;

	GameObject buffItem;
	float time;

	public void Init (DungeonBuffItemCreater dungeonBuffItemCreater) {
		buffItemIDs = dungeonBuffItemCreater.buffItemIDs;
		waitingTime = dungeonBuffItemCreater.waitingTime;
	}

	void CreateBuffItem () {
		// The integer overload of Random.Range excludes its maximum, so every index from 0 to
		// Count-1 can be picked.
		buffItem = BuffItemManager.Instance.CreateBuffItem (buffItemIDs [Random.Range (0, buffItemIDs.Count)]);
		buffItem.transform.position = transform.position;
	}

	void Start () {
		CreateBuffItem ();
	}
	
	void Update () {
		if (buffItem == null) {
			if (time > waitingTime) {
				CreateBuffItem ();
			} else {
				time += Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
			}
		} else {
			for (int i = TELRIRELMainController.Instance.iCtrlManager.PCTeam.Count-1; i >= 0; i--) {
				if (MathFormula.Magnitude2D (transform.position, TELRIRELMainController.Instance.iCtrlManager.PCTeam [i].Position) < range) {
					BuffItemManager.Instance.Interact (TELRIRELMainController.Instance.iCtrlManager.PCTeam [i] as CharController, buffItem);
					buffItem = null;
					// Resetting the timer makes the next wait count from this pickup.
					time = 0;
					break;
				}
			}
		}
	}
}
