using UnityEngine;

/// <summary>
/// Route helpers shared by the AI states.
/// </summary>
public static class AICommon
{
    /// <summary>
    /// Steers the AI's character along the route, dropping waypoints as they are reached.
    /// </summary>
    public static void Seek(BetterList<Vector3> route, iAI ai, GridSystem gridSystem)
    {
        throw new System.NotImplementedException();
    }

    public static void Seek(BetterList<Vector3> route, IController ctrl, GridSystem gridSystem)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The route is blocked: it is dropped so a new one is searched.
    /// </summary>
    public static void BlockHandle(BetterList<Vector3> route)
    {
        route.Clear();
    }
}
