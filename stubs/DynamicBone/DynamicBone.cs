// Stand-in for the DynamicBone kit's component: bones swaying with physics; here it only keeps being enabled or not.
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
}
