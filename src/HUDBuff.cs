/*
 * Shows a row of debuff icons for one Influence. Refresh marks each debuff's flag in a 22-entry
 * table, then fills the sprites in flag order, one per distinct flag, and disables the rest.
 * Nothing is drawn while hidden; SetVisible refreshes when the row becomes visible and clears it
 * when hidden. Reset swaps the Influence and clears the icons, leaving the redraw to the next
 * Refresh.
 */
using UnityEngine;

public class HUDBuff : MonoBehaviour
{
    private UIPanel directParent;

    public UISprite[] buffs;

    private Influence influence;

    private bool bVisible;

    /// <summary>
    /// Indexed by debuff flag value, so every flag must be below 22.
    /// </summary>
    private bool[] haveBuff = new bool[22];

    private string[] spriteName;

    public HUDBuff()
    {
        this.spriteName = new string[]
        {
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            "ID_icon_debuff02",
            "ID_icon_debuff01"
        };
    }

    private void Disable()
    {
        int i = 0;
        int count = this.buffs.Length;
        while (i < count)
        {
            this.buffs[i].enabled = false;
            i++;
        }
    }

    public void Init(UIPanel directParent)
    {
        this.directParent = directParent;
    }

    public void Reset(Influence influence)
    {
        this.influence = influence;
        this.Disable();
    }

    public void Refresh()
    {
        if (!this.bVisible)
        {
            return;
        }
        if (this.influence == null)
        {
            return;
        }
        int i = 0;
        int flagCount = this.haveBuff.Length;
        while (i < flagCount)
        {
            this.haveBuff[i] = false;
            i++;
        }
        int j = 0;
        int count = this.influence.m_DeBuffs.Count;
        while (j < count)
        {
            // Two debuffs with the same flag set the same entry, so they share one icon.
            this.haveBuff[(int)this.influence.m_DeBuffs[j].Flag] = true;
            j++;
        }
        int used = 0;
        int flag = 0;
        while (flag < flagCount)
        {
            if (this.haveBuff[flag])
            {
                // Flags beyond the number of sprites are dropped.
                if (used >= this.buffs.Length)
                {
                    break;
                }
                // Flags 11 and above have no entry in the name table, so they get an empty sprite
                // name.
                this.buffs[used].spriteName = (flag < this.spriteName.Length) ? this.spriteName[flag] : string.Empty;
                used++;
            }
            flag++;
        }
        int k = 0;
        while (k < used)
        {
            this.buffs[k].SetDirectParent(this.directParent);
            this.buffs[k].enabled = true;
            k++;
        }
        int l = used;
        int buffCount = this.buffs.Length;
        while (l < buffCount)
        {
            this.buffs[l].enabled = false;
            l++;
        }
    }

    public void SetVisible(bool value)
    {
        // Setting the value it already has does nothing, so redrawing a visible row takes a direct
        // Refresh call.
        if (value == this.bVisible)
        {
            return;
        }
        this.bVisible = value;
        if (this.bVisible)
        {
            this.Refresh();
        }
        else
        {
            this.Disable();
        }
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
