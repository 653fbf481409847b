using UnityEngine;
using System;

/// <summary>
/// Walks a character along a set path (an elevator ride, a secret way or a scripted move).
/// </summary>
public class CharElevatorAI : MonoBehaviour
{
    public void Init()
    {
        throw new System.NotImplementedException();
    }

    public void MoveTo(Vector3 position, Action onArrived)
    {
        throw new System.NotImplementedException();
    }

    public void StartSecretWay(GameObject[] path, float delay)
    {
        throw new System.NotImplementedException();
    }
}
