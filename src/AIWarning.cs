using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attacks an AI has been warned of: where they will hit, how hard, and until when.
/// </summary>
public class AIWarning
{
    public struct Data
    {
        public int id;
        public bool isFromPC;
        public bool canDodge;
        public float damage;
        public float endTime;
        public FightingFomula.HitShape shape;

        public Data(int id, bool isFromPC, bool canDodge, float damage, float lifeTime, ref FightingFomula.HitShape shape)
        {
            this.id = id;
            this.isFromPC = isFromPC;
            this.canDodge = canDodge;
            this.damage = damage;
            this.endTime = Time.time + lifeTime;
            this.shape = shape;
        }
    }

    readonly List<Data> datas = new List<Data>();

    public void Add(ref Data data)
    {
        datas.Add(data);
    }

    /// <summary>
    /// The damage still expected at position from the warnings not yet expired.
    /// </summary>
    public float Value(Vector3 position)
    {
        datas.RemoveAll(d => d.endTime < Time.time);
        float value = 0f;
        for (int i = 0; i < datas.Count; ++i)
        {
            if (datas[i].shape.Contains(position))
                value += datas[i].damage;
        }
        return value;
    }
}
