/*
 * Tracks registered boss NPCs and which one is the current target, and raises ChangeTargetEvent on
 * every change. The first NPC registered becomes the target. Next cycles through the list in
 * registration order. The HUD select button is shown once more than one NPC is registered and
 * hidden again when one remains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossViewHandler
{
    public BossViewHandler()
    {
    }

    public event BossViewHandler.EventHandler ChangeTargetEvent;

    private void _ChangeTarget(NPCController npc)
    {
        this.target = npc;
        this.RaiseEvent(npc);
    }

    public void ChangeTarget(NPCController npc)
    {
        if (npc == this.target)
        {
            return;
        }
        if (this.npcs.Contains(npc))
        {
            this._ChangeTarget(npc);
        }
    }

    /// <summary>
    /// Wraps around: with 3 NPCs and the target at index 2, the index becomes 3, which equals the
    /// count, so it resets to 0. An unlisted target (IndexOf gives -1) or a single NPC leaves the
    /// target unchanged.
    /// </summary>
    public void Next()
    {
        if (this.npcs.Count == 1)
        {
            return;
        }
        int num = this.npcs.IndexOf(this.target);
        if (num < 0)
        {
            return;
        }
        num++;
        if (num == this.npcs.Count)
        {
            num = 0;
        }
        this._ChangeTarget(this.npcs[num]);
    }

    /// <summary>
    /// With an empty list the target becomes null, and the event still fires with null.
    /// </summary>
    private void RefreshTarget()
    {
        this._ChangeTarget((this.npcs.Count <= 0) ? null : this.npcs[0]);
    }

    public void Register(NPCController npc)
    {
        this.npcs.Add(npc);
        if (this.target == null)
        {
            this._ChangeTarget(npc);
        }
        if (this.npcs.Count > 1)
        {
            TELRIRELMainController.Instance.GameUI.HUDSelectBtn.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Removing the target hands it to the first remaining NPC. The select button is hidden only
    /// when exactly one NPC is left.
    /// </summary>
    public void UnRegister(NPCController npc)
    {
        this.npcs.Remove(npc);
        if (this.target == npc)
        {
            this.RefreshTarget();
        }
        if (this.npcs.Count == 1)
        {
            TELRIRELMainController.Instance.GameUI.HUDSelectBtn.gameObject.SetActive(false);
        }
    }

    private void RaiseEvent(NPCController npc)
    {
        if (this.ChangeTargetEvent != null)
        {
            this.ChangeTargetEvent(npc);
        }
    }

    public bool IsTarget(IController iCtrl)
    {
        return this.target == iCtrl;
    }

    private NPCController target;

    public List<NPCController> npcs = new List<NPCController>();

    public delegate void EventHandler(NPCController npc);
}
