/*
 * Holds a username and password entry window: Init fills both fields, stores the confirm callback
 * and whether confirm or cancel closes the window, and OnConfirmed passes the current field values
 * to that callback before closing.
 */
using UnityEngine;
using System;

public class LoginScreen : CUIWindow {
    [SerializeField]
    UIInput inputUsername;
    [SerializeField]
    UIInput inputPassword;

    System.Action<string, string> onConfirm;

    private bool autoClose = true;

    //==========================================================
    public void Init(string user, string pw, bool auto_close, System.Action<string, string> fn) {
        inputUsername.value = user;
        // Each username edit asks the dynamic font to build glyphs for the typed text, so new
        // characters can render in the label.
        inputUsername.onChange.Add(new EventDelegate(()=>{
            inputUsername.label.trueTypeFont.RequestCharactersInTexture(inputUsername.value);
        }));
        inputPassword.value = pw;
        autoClose = auto_close;
        this.onConfirm = fn;
    }

    public void OnConfirmed() {
        if(onConfirm != null) {
            onConfirm(this.inputUsername.value, this.inputPassword.value);
        }

        if(autoClose) {
            OnClose();
        }
    }

    void OnCanceled() {
        if(autoClose) {
            OnClose();
        }
    }

    public override void Initialize() {
    }

    public override string GetPath() { return "UILocal/Prefabs/LoginScreen"; }
    public override bool OnUndo() { return false; }
    //==========================================================
}
