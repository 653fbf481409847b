/*
 * Holds up to two shop blocks per grid cell. Each one is cloned from the UIBlock_Shop prefab the
 * first time its Item property is read, and that getter also captures the clone's UIButton. Item0
 * sits at the origin and Item1 sits 210 units lower.
 */
using UnityEngine;

public class ShopGridCtrl : MonoBehaviour
{

    public GameObject self;

    public UIButton button0;
    private UIBlock_Shop _Item0;
    public UIBlock_Shop Item0
    {
        get
        {
            if (_Item0 == null)
            {
                // Item0 is parented to this component's object, while Item1 is parented to self;
                // the two share a parent only when self is this object.
                GameObject obj = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/Shop/UIBlock_Shop") as GameObject);
                if (obj != null)
                {
                    obj.transform.localPosition = new Vector3(0, 0);
                    _Item0 = obj.GetComponent<UIBlock_Shop>();
                    button0 = obj.GetComponent<UIButton>();
                }
            }
            return _Item0;
        }
        // Setting a value replaces the cached block but not the button, and setting null makes the
        // next read clone a fresh block.
        set { _Item0 = value; }
    }

    public UIButton button1;
    private UIBlock_Shop _Item1;
    public UIBlock_Shop Item1
    {
        get
        {
            if (_Item1 == null)
            {
                GameObject obj = NGUITools.AddChild(self, Resources.Load("UILocal/Prefabs/Shop/UIBlock_Shop") as GameObject);

                if (obj != null)
                {
                    obj.transform.localPosition = new Vector3(0, -210);
                    _Item1 = obj.GetComponent<UIBlock_Shop>();
                    button1 = obj.GetComponent<UIButton>();
                }
            }
            return _Item1;
        }
        set { _Item1 = value; }
    }
}
