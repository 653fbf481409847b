/*
 * Animates an attribute value changing from ori to aft and then destroys its own object. SettingUI
 * gives the object a panel above the tip layer, shows the up or down marker with the size of the
 * change, and starts a sound that a coroutine stops after 0.4 seconds. The number then counts from
 * a shifted start to aft; 0.5 seconds after it ends the object destroys itself, and OnDestroy
 * stops any sound still held.
 */
using System;
using System.Collections;
using UnityEngine;


/// <summary>
/// 棋盘属性变化的ui控制
/// </summary>
public class UIChessBoardForce : MonoBehaviour
{
    public UILabel add_text;
    public UILabel sub_text;
    public GameObject Add_UI;
    public GameObject Sub_UI;
    public GameObject sfx_UI;

    private AudioObject Audio;

    public UINumberAnimation text_Ani;

    public void SettingUI(int ori, int aft, int d)
    {
        UIPanel panel = gameObject.GetComponent<UIPanel>();
        if (panel == null)
        {
            panel = gameObject.AddComponent<UIPanel>();
        }
        panel.depth = d + Convert.ToInt32(CUIManager.ZOrder.eTip);
        // A positive difference means the value fell; the count starts 150 past ori, so ori 1000
        // and aft 800 animate from 1150 down to 800.
        int difference = ori - aft;
        int res = ori;
        if (difference > 0)
        {
            Add_UI.SetActiveSafe(false);
            Sub_UI.SetActiveSafe(true);
            sub_text.text = Convert.ToString(Mathf.Abs(difference));
            res += 150;
            sfx_UI.SetActiveSafe(false);
            Audio = Singleton<GameSoundManager>.Instance.PlaySoundUI("ui_ExpDown", 0f, false);
            StartCoroutine(timestopdown());
        }
        else if (difference < 0)
        {
            Add_UI.SetActiveSafe(true);
            Sub_UI.SetActiveSafe(false);
            res -= 150;
            add_text.text = Convert.ToString(Mathf.Abs(difference));
            Audio = Singleton<GameSoundManager>.Instance.PlaySoundUI("ui_Exp", 0f, false);
            StartCoroutine(timestopup());
        }
        else if (difference == 0)
        {
            // Destroy takes effect at the end of the frame, so the lines below still run when the
            // values are equal.
            close();
        }
        // add_text is hidden in every case, even after its text is set above.
        add_text.gameObject.SetActive(false);
        text_Ani.Play(res, aft, 0.3f, () => { CallBack(close); });
    }

    void close()
    {
        Destroy(gameObject, 0f);
    }
    void CallBack(System.Action callback)
    {
        StartCoroutine(timestop(callback));
    }
    private IEnumerator timestop(System.Action callback)
    {
        yield return new WaitForSeconds(0.5f);
        callback();
    }

    private IEnumerator timestopup()
    {
        yield return new WaitForSeconds(0.4f);
        Singleton<GameSoundManager>.Instance.StopUI("ui_Exp", 0f);
    }

    private IEnumerator timestopdown()
    {
        yield return new WaitForSeconds(0.4f);
        Singleton<GameSoundManager>.Instance.StopUI("ui_ExpDown", 0f);
    }

    void OnDestroy()
    {
        if (Audio != null)
        {
            Audio.Stop();
            Audio = null;
        }

        MRelease.ClearAllObjectPoint(this);
    }
}
