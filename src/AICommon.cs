using UnityEngine;

/// <summary>
/// Route helpers shared by the AI states.
/// </summary>
public static class AICommon
{
    /// <summary>
    /// How near a waypoint counts as reached.
    /// </summary>
    const float ReachDistance = 0.2f;

    /// <summary>
    /// Steers the AI's character along the route, dropping waypoints as they are reached.
    /// </summary>
    public static void Seek(BetterList<Vector3> route, iAI ai, GridSystem gridSystem)
    {
        Vector3 step = _Step(route, ai.Owner.Position, ai.MoveSpeed);
        ai.SetAIDirectionVec(step);
        if (step != Vector3.zero)
            ai.Focus(step);
    }

    public static void Seek(BetterList<Vector3> route, IController ctrl, GridSystem gridSystem)
    {
        Vector3 step = _Step(route, ctrl.Position, ctrl.GetMoveSpeed());
        CharController character = ctrl as CharController;
        if (character != null)
        {
            character.AI_DirectionVector = step;
            if (step != Vector3.zero)
                character.Face = step;
        }
    }

    /// <summary>
    /// This frame's step toward the route's next waypoint (the route's first point) at the speed;
    /// the waypoints reached are dropped, and an ended route gives no step. The step never passes
    /// the waypoint.
    /// </summary>
    static Vector3 _Step(BetterList<Vector3> route, Vector3 position, float speed)
    {
        while (route.size > 0)
        {
            Vector3 toNext = route[0] - position;
            toNext.y = 0f;
            if (toNext.magnitude > ReachDistance)
            {
                float distance = Mathf.Min(toNext.magnitude, speed * Time.deltaTime);
                return toNext.normalized * distance;
            }
            route.RemoveAt(0);
        }
        return Vector3.zero;
    }

    /// <summary>
    /// The route is blocked: it is dropped so a new one is searched.
    /// </summary>
    public static void BlockHandle(BetterList<Vector3> route)
    {
        route.Clear();
    }
}
