/*
 * Renders one chat row in the guild talk list. It picks one of three slots: the post slot for
 * system messages, the right slot for the local player's own messages, and the left slot for
 * everyone else. It then forwards the message data and callbacks to that slot.
 */
using UnityEngine;

public class TalkPrefab : MonoBehaviour
{
    public UIGuildTalkSlot LeftSlot;
    public UIGuildTalkSlot RightSlot;
   
    public UIGuildTalkSlot PostSlot;

    private int _type;
    
    public void SettingUI(TalkData datadict, int index, System.Action<int> givechip, System.Action opentip)
    {
        // All three slots are hidden first, so a reused row shows only the slot chosen below.
        GameObjectExtensions.SetActiveSafe(LeftSlot.gameObject, false);
        GameObjectExtensions.SetActiveSafe(RightSlot.gameObject, false);
        GameObjectExtensions.SetActiveSafe(PostSlot.gameObject, false);
        // 系统信息
        if (datadict.Type == 2)
        {
            GameObjectExtensions.SetActiveSafe(PostSlot.gameObject, true);

            PostSlot.SettingPostUI(datadict);
        }
        // 自己
        else if (datadict.AccountID == Singleton<MainPlayer>.Instance.AccountID)
        {
            GameObjectExtensions.SetActiveSafe(RightSlot.gameObject, true);

            // Index and both callbacks are passed through unchanged; system posts receive only the
            // data.
            RightSlot.SettingUI(datadict, index, givechip, opentip);
        }
        else// 别人
        {
            GameObjectExtensions.SetActiveSafe(LeftSlot.gameObject, true);

            LeftSlot.SettingUI(datadict, index, givechip, opentip);
        }
    }
}
