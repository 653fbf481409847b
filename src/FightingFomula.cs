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
            // A box on the ground: width across forward, length along it from the centre.
            Vector3 offset = position - center;
            offset.y = 0f;
            Vector3 along = forward;
            along.y = 0f;
            along.Normalize();
            float forwardDistance = Vector3.Dot(offset, along);
            float sideDistance = Vector3.Dot(offset, new Vector3(along.z, 0f, -along.x));
            return Mathf.Abs(forwardDistance) <= length * 0.5f && Mathf.Abs(sideDistance) <= width * 0.5f;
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
        List<IController> result = new List<IController>();
        for (int i = 0; i < groups.Length; i++)
        {
            CollectTargetByCircle_NoGC(position, face, extend, angle, includeDead, groups[i], result, false);
        }
        return result;
    }

    public static void CollectTargetByCircle_NoGC(Vector3 position, Vector3 face, Vector3 extend, float angle, bool includeDead, List<IController> targets, List<IController> result, bool clear = true)
    {
        // The targets within extend.x of the position and within half the angle either side of the
        // face (360 takes every direction).
        if (clear)
            result.Clear();
        float sqrRadius = extend.x * extend.x;
        for (int i = 0; i < targets.Count; i++)
        {
            IController target = targets[i];
            if (target == null || (!includeDead && target.IsDead))
                continue;
            Vector3 toTarget = target.Position - position;
            toTarget.y = 0f;
            if (toTarget.sqrMagnitude > sqrRadius)
                continue;
            if (angle < 360f && toTarget != Vector3.zero && Vector3.Angle(new Vector3(face.x, 0f, face.z), toTarget) > angle * 0.5f)
                continue;
            result.Add(target);
        }
    }

    public static HitShape CreateHitShape(Vector3 position, Vector3 forward, Vector3 right, float bodySize, BscFrameData bscData, float widthRate, float lengthRate)
    {
        // A hit's frame data gives the box's width (FP1) and length (FP2) in front of the attacker,
        // grown with its body size.
        HitShape shape = new HitShape();
        shape.width = bscData.FP1 * bodySize * widthRate;
        shape.length = bscData.FP2 * bodySize * lengthRate;
        shape.forward = forward;
        shape.center = position + forward.normalized * (shape.length * 0.5f);
        return shape;
    }

    public static void Compute101TypeValue(int type, int value, CharacterAttribute attr, out int result)
    {
        // 1 the value itself, 2 a percent of max HP, 3 of AD, 4 of AP.
        switch (type)
        {
            case 1: result = value; break;
            case 2: result = attr.MaxHP * value / 100; break;
            case 3: result = attr.AD * value / 100; break;
            case 4: result = attr.AP * value / 100; break;
            default: result = 0; break;
        }
    }

    public static InterActiveInfo DeBuffInfo(CharController owner, int value)
    {
        // A damage over time tick: its value, shown, with no knock-back.
        InterActiveInfo info = InterActiveInfo.Default;
        info.m_Type = InterActType.HIT;
        info.m_iDamage = value;
        info.m_eDamageType = EDamageType.Fixed;
        info.m_bShowDamageBoard = true;
        return info;
    }

    public static InterActiveInfo DestoryMinionInfo(NPCController minion)
    {
        // A minion whose summoner is gone takes all it has left.
        InterActiveInfo info = InterActiveInfo.Default;
        info.m_Type = InterActType.HIT;
        info.m_iDamage = minion.CharAttr.HP;
        info.m_eDamageType = EDamageType.Fixed;
        return info;
    }

    /// <summary>
    /// A hit's damage: percent of the attacker's AD (a physical blow) or AP (a magic one), lowered
    /// by the target's armour or magic resistance less the attacker's penetration, never under 1;
    /// a critical hit (the attacker's crit chance less the target's crit resistance, in percent)
    /// adds half and the attacker's crit damage.
    /// </summary>
    public static int Damage(CharacterAttribute attacker, CharacterAttribute target, int percent, bool magic, bool critical)
    {
        float attack = (magic ? attacker.AP : attacker.AD) * percent * 0.01f;
        int penetration = attacker.m_oriIntAttr.GetValue(magic ? Game.CharIntAttr.AttrType.MRP : Game.CharIntAttr.AttrType.ARP);
        float defence = Mathf.Max(0f, (magic ? target.MR : target.AR) - penetration);
        float damage = attack * 100f / (100f + defence);
        if (critical)
        {
            int critDamage = attacker.m_oriIntAttr.GetValue(magic ? Game.CharIntAttr.AttrType.CRIAPDamage : Game.CharIntAttr.AttrType.CRIADDamage);
            damage *= 1.5f + critDamage * 0.01f;
        }
        return Mathf.Max(1, Mathf.RoundToInt(damage));
    }

    /// <summary>
    /// Whether a hit is critical: the attacker's crit chance less the target's crit resistance, in
    /// percent, against a roll of 0 to 99.
    /// </summary>
    public static bool IsCritical(CharacterAttribute attacker, CharacterAttribute target, int roll)
    {
        int chance = attacker.m_oriIntAttr.GetValue(Game.CharIntAttr.AttrType.CRI) - target.m_oriIntAttr.GetValue(Game.CharIntAttr.AttrType.CR);
        return roll < chance;
    }
}
