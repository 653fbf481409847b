/*
 * In the lobby, removes the DynamicBone components under any character that is not the main PC,
 * when ToggleAll is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicBoneControl : MonoBehaviour
{
    [GUINameAttribute("Lobby內關閉所有的Bone :", typeof(bool))]
    public bool ToggleAll= false;

    List<DynamicBone> list;
    /// <summary>
    /// The list is filled by GetComponentsInChildren on first access and cached after that, so
    /// bones added later are not included.
    /// </summary>
    public List<DynamicBone> List
    {
        get
        {
            if (list == null)
            {
                list = new List<DynamicBone>();
                gameObject.GetComponentsInChildren<DynamicBone>(list);
            }
            return list;
        }
    }
    void Start()
    {
        if(LobbyMain.Instance != null && LobbyMain.Instance.IsMainPC(gameObject)==false)
        {
            if( ToggleAll )
            {
                var list = List;
                for (int i = 0, max = list.Count; i < max; ++i)
                {
                    // Destroy removes only the DynamicBone component. The cached list keeps
                    // references to the destroyed components.
                    GameObject.Destroy(list[i]);
                };
            }
        }
    }
}
