// Stand-in for NGUI's UIButtonMessage: on a click, sends a message to a target object.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    protected void OnClick()
    {
        if (enabled && target != null && !string.IsNullOrEmpty(functionName))
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
