// Stand-in for the XMotionTrail kit's component: a motion trail drawn behind a moving object; nothing is drawn here.
using UnityEngine;

public class XMotionTrail : MonoBehaviour
{
}
