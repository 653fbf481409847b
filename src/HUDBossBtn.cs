/*
 * A single portrait button in the boss selector. Start wires its click to OnButtonClick, which
 * asks the view handler given to Init to switch to the NPC in owner. When no owner is assigned, it
 * logs an error instead.
 */
using System;
using UnityEngine;

public class HUDBossBtn : MonoBehaviour
{
    public UITexture userIcon;

    public UISprite circle;

    public HUDFightingButton button;

    public NPCController owner;

    private GameObject selectMark;

    private BossViewHandler viewHandler;

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    private void OnButtonClick()
    {
        if (this.owner == null)
        {
            Debug.LogError("owner == null");
            return;
        }
        this.viewHandler.ChangeTarget(this.owner);
    }

    private void Start()
    {
        this.button.Initialize(null);
        this.button.AddOnClickAction(new Action(this.OnButtonClick));
    }

    public void Init(GameObject selectMark, BossViewHandler viewHandler)
    {
        this.selectMark = selectMark;
        this.viewHandler = viewHandler;
    }
}
