/*
 * Sets the NPC pool's limit to 25, with nothing preallocated.
 */
using UnityEngine;

public class NPCPool : NewObjectPool<NPCController>
{
    void Start()
    {
        MaxPoolLimit = 25;
        NumToAllocate = 0;

        NewObjectPool<NPCController>.isNPCPool = true;
    }
}
