/*
 * Shows one line of text, green when either flag is set and grey otherwise, using NGUI colour
 * tags. The tick icon follows only the first flag.
 */
using UnityEngine;

public class UISkinText : MonoBehaviour
{
    public GameObject check_Icon;
    public UILabel text_Content;

    public void SettingUI(bool check1, bool check2, string text)
    {
        gameObject.SetActiveSafe(true);
        if (check1 || check2)
        {
            text = "[" + "00ff00" + "]" + text + "[-]";
        }
        else
        {
            text = "[" + "777777" + "]" + text + "[-]";
        }
        text_Content.text = text;
        check_Icon.SetActiveSafe(check1);
    }

    public void SetCheck(bool check)
    {
        check_Icon.SetActiveSafe(check);
    }

}
