using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fighting geometry and formulas: circle tests, target collection in a sector, hit shapes and
/// effect values.
/// </summary>
public static class FightingFomula
{
    /// <summary>
    /// The area an attack covers.
    /// </summary>
    public class HitShape
    {
        public Vector3 center;
        public Vector3 forward;
        public float width;
        public float length;

        public bool Contains(Vector3 position)
        {
            throw new System.NotImplementedException();
        }
    }

    public static bool FirstCheckCircleIntersection(Vector3 center1, float radius1, Vector3 center2, float radius2)
    {
        float dx = center1.x - center2.x;
        float dz = center1.z - center2.z;
        float r = radius1 + radius2;
        return dx * dx + dz * dz <= r * r;
    }

    public static bool CircleToCircle(Vector3 center1, float radius1, Vector3 center2, float radius2)
    {
        return FirstCheckCircleIntersection(center1, radius1, center2, radius2);
    }

    /// <summary>
    /// On overlap, normal points from the second circle to the first on the ground plane.
    /// </summary>
    public static bool CircleToCircle(Vector3 center1, float radius1, Vector3 center2, float radius2, out Vector3 normal)
    {
        normal = center1 - center2;
        normal.y = 0f;
        normal.Normalize();
        return FirstCheckCircleIntersection(center1, radius1, center2, radius2);
    }

    /// <summary>
    /// The angle of the direction on the ground plane, in degrees.
    /// </summary>
    public static float GetAngle(Vector3 direction)
    {
        return Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
    }

    public static List<IController> CollectTargetByCircle(Vector3 position, Vector3 face, Vector3 extend, float angle, bool showRange, bool includeDead, List<IController>[] groups)
    {
        throw new System.NotImplementedException();
    }

    public static void CollectTargetByCircle_NoGC(Vector3 position, Vector3 face, Vector3 extend, float angle, bool includeDead, List<IController> targets, List<IController> result, bool clear = true)
    {
        throw new System.NotImplementedException();
    }

    public static HitShape CreateHitShape(Vector3 position, Vector3 forward, Vector3 right, float bodySize, BscFrameData bscData, float widthRate, float lengthRate)
    {
        throw new System.NotImplementedException();
    }

    public static void Compute101TypeValue(int type, int value, CharacterAttribute attr, out int result)
    {
        throw new System.NotImplementedException();
    }

    public static InterActiveInfo DeBuffInfo(CharController owner, int value)
    {
        throw new System.NotImplementedException();
    }

    public static InterActiveInfo DestoryMinionInfo(NPCController minion)
    {
        throw new System.NotImplementedException();
    }
}
