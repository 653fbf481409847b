/*
 * When Item0 is not assigned, Start spawns a UIBlock_Store from the Store prefab under this object
 * and takes its first child UIButton as button0; Item1 and button1 are left as set.
 */
using UnityEngine;

public class StoreGridCtrl : MonoBehaviour {

    public UIBlock_Store Item0;
    public UIBlock_Store Item1;

    public UIButton button0;
    public UIButton button1;

	// Use this for initialization
	void Start () {
        if(Item0 == null)
        {
            GameObject _player0 = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/Store/UIBlock_Store") as GameObject);
            Item0 = _player0.GetComponent<UIBlock_Store>();
            button0 = Item0.GetComponentsInChildren<UIButton>()[0];
        }
	}
}
