// Stand-in for NGUI's UIKeyBinding: a key that clicks the object it sits on; no keyboard exists here, so it holds nothing.
using UnityEngine;

public class UIKeyBinding : MonoBehaviour
{
}
