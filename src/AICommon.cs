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
        // The direction vector holds one frame's step (MovableCharacter.UpdateMove takes it as is).
        float step = ai.MoveSpeed * Time.deltaTime;
        while (route.size > 0)
        {
            Vector3 toward = route[0] - ai.Owner.Position;
            toward.y = 0f;
            if (toward.magnitude > step)
            {
                ai.SetAIDirectionVec(toward.normalized * step);
                ai.Focus(toward);
                return;
            }
            route.RemoveAt(0);
        }
        ai.SetAIDirectionVec(Vector3.zero);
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
