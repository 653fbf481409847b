/*
 * Shows up to three boss portrait buttons in a row and marks the one the view handler targets.
 * Register takes a pooled or new button for an NPC, or queues the NPC when all three buttons are
 * in use. UnRegister frees the NPC's button, shifts the later buttons left to close the gap and
 * gives the freed button to the first queued NPC. Init must run before any Register call, since it
 * supplies the prefab, the marker and the handler whose ChangeTargetEvent moves the marker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDBossHPSelector : MonoBehaviour
{
    /// <summary>
    /// The cap on buttons created: unused plus used stays at or below it.
    /// </summary>
    private const int max = 3;

    private const int offset = 60;

    public const int offset2 = 30;

    private GameObject prefab;

    private GameObject selectMark;

    private BossViewHandler viewHandler;

    private List<HUDBossBtn> unusedBossBtns = new List<HUDBossBtn>();

    private List<HUDBossBtn> usedBossBtns = new List<HUDBossBtn>();

    private List<NPCController> npcs = new List<NPCController>();

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Takes the first pooled button and moves it to the used list, or returns null when the pool
    /// is empty.
    /// </summary>
    private HUDBossBtn GetUnusedBossBtn()
    {
        HUDBossBtn result = null;
        if (this.unusedBossBtns.Count > 0)
        {
            result = this.unusedBossBtns[0];
            this.unusedBossBtns.RemoveAt(0);
            this.usedBossBtns.Add(result);
        }
        return result;
    }

    private HUDBossBtn GetBossBtn()
    {
        HUDBossBtn bossBtn = this.GetUnusedBossBtn();
        if (bossBtn == null && this.unusedBossBtns.Count + this.usedBossBtns.Count < 3)
        {
            bossBtn = NGUITools.AddChild(base.gameObject, this.prefab).GetComponent<HUDBossBtn>();
            bossBtn.Init(this.selectMark, this.viewHandler);
            this.usedBossBtns.Add(bossBtn);
        }
        return bossBtn;
    }

    private void SetTexture(HUDBossBtn bossBtn, NPCController npc)
    {
        string value = CommonData.Instance.mMonsterTable.GetValue<string>(Game.MonsterInfo.GetNewMonsterTableKey(npc.CharAttr.MonsterID), "Icon", null);
        bossBtn.userIcon.mainTexture = (TELRIRELMainController.Instance.loader.GetAsset("Texture/Icon/" + value, true) as Texture);
        // Runs after the button has joined usedBossBtns, so the count includes it: the first
        // button sits at x 0, the second at -60 and the third at -120.
        bossBtn.transform.localPosition = new Vector2((float)((1 - this.usedBossBtns.Count) * 60), 0f);
        bossBtn.owner = npc;
        bossBtn.gameObject.SetActive(true);
    }

    private void Refresh()
    {
        if (this.npcs.Count > 0)
        {
            HUDBossBtn unusedBossBtn = this.GetUnusedBossBtn();
            if (unusedBossBtn != null)
            {
                this.SetTexture(unusedBossBtn, this.npcs[0]);
                this.npcs.RemoveAt(0);
            }
        }
    }

    public void Register(NPCController npc)
    {
        HUDBossBtn bossBtn = this.GetBossBtn();
        if (bossBtn != null)
        {
            this.SetTexture(bossBtn, npc);
        }
        else
        {
            // NPCs beyond the third wait here in order until a button frees up.
            this.npcs.Add(npc);
        }
    }

    public void UnRegister(NPCController npc)
    {
        // A queued NPC has no button yet, so removing it from the queue is enough.
        if (this.npcs.Remove(npc))
        {
            return;
        }
        for (int i = this.usedBossBtns.Count - 1; i >= 0; i--)
        {
            if (this.usedBossBtns[i].owner == npc)
            {
                HUDBossBtn bossBtn = this.usedBossBtns[i];
                this.usedBossBtns.RemoveAt(i);
                bossBtn.owner = null;
                bossBtn.gameObject.SetActive(false);
                this.unusedBossBtns.Add(bossBtn);
                // The buttons after the removed one have each moved down one index, and each is
                // placed at -60 × its new index.
                for (int j = this.usedBossBtns.Count - 1; j >= i; j--)
                {
                    this.usedBossBtns[j].transform.localPosition = new Vector2((float)(-(float)j * 60), 0f);
                }
                break;
            }
        }
        this.Refresh();
    }

    private void OnChangeTarget(NPCController npc)
    {
        // The marker is hidden first, so a null target, or one with no button, leaves nothing
        // marked.
        this.selectMark.SetActive(false);
        if (npc == null)
        {
            return;
        }
        for (int i = this.usedBossBtns.Count - 1; i >= 0; i--)
        {
            if (this.usedBossBtns[i].owner == npc)
            {
                // Reparenting makes the marker follow the button when UnRegister moves it.
                this.selectMark.transform.parent = this.usedBossBtns[i].transform;
                this.selectMark.transform.localPosition = Vector3.zero;
                this.selectMark.SetActive(true);
                break;
            }
        }
    }

    public void Init(GameObject prefab, GameObject selectMark, BossViewHandler viewHandler)
    {
        this.prefab = prefab;
        this.selectMark = selectMark;
        this.viewHandler = viewHandler;
        viewHandler.ChangeTargetEvent += new BossViewHandler.EventHandler(this.OnChangeTarget);
    }

    private void Start()
    {
        TELRIRELMainController.Instance.BossHPHandler.current._bossHpBarTexture.SetSelectorPosition(this);
    }
}
