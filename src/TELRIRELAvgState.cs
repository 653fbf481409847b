/*
 * A MonoBehaviour with no fields and only an empty constructor.
 */
using UnityEngine;

public class TELRIRELAvgState : MonoBehaviour
{

    public TELRIRELAvgState()
    {
    }
}
