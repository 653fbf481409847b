/*
 * Fills a server picker from a list of server dictionaries: entry i binds to child Button plus i,
 * showing its Name and status; clicking sets the web service base URL to its Url and tween-closes
 * the window, which runs onFinished.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using WebService;

public class ServerList : CUIWindow {

    public override void Initialize() {
    }

    void _setServerButton(Transform tf, Dictionary<string, object> dict) {
        // Entries beyond the available buttons find no child and are skipped.
        if(tf == null) {
            return;
        }

        tf.Find("Name").GetComponent<UILabel>().text = Convert.ToString(dict["Name"]);
        tf.Find("Status").GetComponent<UILabel>().text = Convert.ToString(dict["status"]);
        var uibutton = tf.GetComponent<UIButton>();
        uibutton.onClick.Add(new EventDelegate(()=>{
            CWebService.m_sBaseURL = Convert.ToString(dict["Url"]);
            TweenClose(OnClose);
        }));
    }

    public override string GetPath() { return "UILocal/Prefabs/ServerList"; }
    public override bool OnUndo() { return true; }

    public void Init(List<object> server_list, System.Action onFinished){
        for(int i = 0; i <  server_list.Count; i++) {
            _setServerButton(transform.Find("Button" + i), server_list[i] as Dictionary<string, object>);
        }

        onClose.Add(onFinished);
    }
}
