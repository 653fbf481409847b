using UnityEngine;
using System.Collections.Generic;
using Game;
using MExtensions;

public class BuffItemManager : MonoBehaviour
{
    private static BuffItemManager _Instance;
    public static BuffItemManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new GameObject("BuffItemManager").AddComponent<BuffItemManager>();
            }
            return _Instance;
        }
    }

    class BuffItemData
    {
        List<FightEffect> effects = new List<FightEffect>(); 
        public BuffItemData(int id)
        {
            this.AddEffect(CommonData.Instance.mBuffItemTable.GetValue<int>(id, "EffectID1", 0));
            this.AddEffect(CommonData.Instance.mBuffItemTable.GetValue<int>(id, "EffectID2", 0));
            this.AddEffect(CommonData.Instance.mBuffItemTable.GetValue<int>(id, "EffectID3", 0));
            this.AddEffect(CommonData.Instance.mBuffItemTable.GetValue<int>(id, "EffectID4", 0));
            this.AddEffect(CommonData.Instance.mBuffItemTable.GetValue<int>(id, "EffectID5", 0));
        }
        private void AddEffect(int effectID)
        {
            // Zero marks an empty effect column, so a row grants between zero and five effects.
            if (effectID == 0)
            {
                return;
            }

            EffectTable table = new EffectTable(effectID);
            FightEffect fe = new FightEffect(ref table);
            fe.Init(1, 0);
            this.effects.Add(fe);
        }

        public void AddBuffs(CharController cCtrl)
        {
            for (int i = this.effects.Count - 1; i >= 0; i--)
            {
                cCtrl.Influence.PassiveAddBuff(this.effects[i]);
            }
        }
    }
    Dictionary<int, BuffItemData> buffItemDatas = new Dictionary<int, BuffItemData>();

    MDictionary<GameObject, int> buffItems = new MDictionary<GameObject, int>();
    Dictionary<int, List<GameObject>> buffItemsPool = new Dictionary<int, List<GameObject>>();

    void CreatBuffItemData(int id)
    {
        if (buffItemDatas.ContainsKey(id))
        {
            return;
        }
        buffItemDatas.Add(id, new BuffItemData(id));
    }
    

    public GameObject CreateBuffItem(int id)
    {
        List<GameObject> pool;
        if (!this.buffItemsPool.TryGetValue(id, out pool))
        {
            pool = new List<GameObject>();
            this.buffItemsPool.Add(id, pool);
        }

        GameObject go;
        // Reuse a hidden pooled pickup before loading and instantiating the prefab again.
        if (pool.Count > 0)
        {
            go = pool[0];
            pool.RemoveAt(0);
        }
        else
        {
            // Effect data is built once per id, the first time a pickup of that id has to be
            // instantiated.
            this.CreatBuffItemData(id);

            Object prefab = TELRIRELMainController.Instance.loader.GetAsset(
                "Model/drop/" + CommonData.Instance.mBuffItemTable.GetValue<string>(id, "model"), true);
            go = Object.Instantiate(prefab) as GameObject;
        }

        this.buffItems.Add(go, ref id);
        go.SetActive(true);

        return go;
    }

    public void ChangeRooms()
    {
        // Null keys are skipped, but the whole map is still cleared afterwards, so destroyed
        // pickups are dropped rather than pooled.
        foreach(var i in this.buffItems.Keys){   
            if(i != null){
                i.SetActive(false);
                this.buffItemsPool[this.buffItems[i]].Add(i);
            }
        }
        this.buffItems.Clear();
    }

    public void Interact(CharController cCtrl, GameObject buffItem)
    {
        int id;
        // Objects not handed out by CreateBuffItem, or already collected, are ignored, so a second
        // touch grants nothing.
        if (!this.buffItems.TryGetValue(buffItem, out id))
        {
            return;
        }

        // Every id in buffItems went through CreateBuffItem, which builds its data and pool entry,
        // so both lookups succeed.
        this.buffItemDatas[id].AddBuffs(cCtrl);

        // Return to the pool before removing from the live set so the pickup can be handed out
        // again.
        this.buffItemsPool[id].Add(buffItem);
        this.buffItems.Remove(buffItem);
        buffItem.SetActive(false);
    }
}
