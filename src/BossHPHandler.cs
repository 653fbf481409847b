/*
 * Manages the registered HUD HP bars and decides which one shows the boss-style bar, its buffs and
 * a selection mark. The first bar registered becomes current. Switching hides the old bar's boss
 * sprite and restores its regular sprite before setting up the new one. When the current bar is
 * unregistered, the first remaining bar takes over. If none remain, the mark is detached and
 * hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossHPHandler
{
    /// <summary>
    /// The mark starts hidden and only appears once a bar becomes current.
    /// </summary>
    public BossHPHandler(GameObject selectMark)
    {
        this.selectMark = selectMark;
        if (selectMark != null)
        {
            selectMark.SetActive(false);
        }
    }

    private void SetCurrent(HUDHPBar hpBar)
    {
        this.current = hpBar;
        this.current._bossHpBarTexture.ShowSprite(true);
        this.current._bossHpBarTexture.HUDBuff.SetVisible(true);
        if (this.current._hpBarTexture != null)
        {
            this.current._hpBarTexture.bossViewSelect = true;
            this.current._hpBarTexture.ShowSprite(false);
        }
        if (this.selectMark != null)
        {
            // The mark is parented under the current bar at zero offset and rotated 90 degrees
            // about x.
            this.selectMark.transform.parent = hpBar.transform;
            this.selectMark.transform.localPosition = Vector3.zero;
            this.selectMark.transform.localRotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));
            this.selectMark.transform.localScale = Vector3.one;
            this.selectMark.SetActive(true);
        }
    }

    /// <summary>
    /// Requires current to be set, because the old bar is reset before the new one is applied.
    /// </summary>
    private void _ChangeCurrent(HUDHPBar hpBar)
    {
        this.current._bossHpBarTexture.ShowSprite(false);
        this.current._bossHpBarTexture.HUDBuff.SetVisible(false);
        if (this.current._hpBarTexture != null)
        {
            this.current._hpBarTexture.bossViewSelect = false;
            this.current._hpBarTexture.ShowSprite(true);
        }
        this.SetCurrent(hpBar);
    }

    /// <summary>
    /// Bars that were never registered are ignored.
    /// </summary>
    public void ChangeCurrent(HUDHPBar hpBar)
    {
        if (hpBar == this.current)
        {
            return;
        }
        if (this.hpBars.Contains(hpBar))
        {
            this._ChangeCurrent(hpBar);
        }
    }

    private void RefreshTarget()
    {
        if (this.hpBars.Count > 0)
        {
            this._ChangeCurrent(this.hpBars[0]);
        }
        else
        {
            this.current = null;
            if (this.selectMark != null)
            {
                this.selectMark.transform.parent = null;
                this.selectMark.SetActive(false);
            }
        }
    }

    public void Register(HUDHPBar hpBar)
    {
        this.hpBars.Add(hpBar);
        if (this.current == null)
        {
            this.SetCurrent(hpBar);
        }
    }

    /// <summary>
    /// If the removed bar was current, RefreshTarget still reads it as current, so its boss sprite
    /// is hidden before the replacement is chosen.
    /// </summary>
    public void UnRegister(HUDHPBar hpBar)
    {
        this.hpBars.Remove(hpBar);
        if (this.current == hpBar)
        {
            this.RefreshTarget();
        }
    }

    private List<HUDHPBar> hpBars = new List<HUDHPBar>();

    public HUDHPBar current;

    private GameObject selectMark;
}
