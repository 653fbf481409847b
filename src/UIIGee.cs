/*
 * Offers ten buttons, each of which enters one fixed battle instance and then moves to the
 * fighting scene. Initialize first sets the shared BattleInfo team group to 100. It then gives
 * each button a click handler that calls EnterInstance with that button's ID and a callback that
 * calls ToFightingScene(true). GetPath names the prefab for this window, and OnUndo closes it.
 */
using UnityEngine;
using Game;

public class UIIGee : CUIWindow {

    /// <summary>
    /// All ten buttons must be assigned before Initialize runs, because each one is dereferenced
    /// there without a null check.
    /// </summary>
    public UIButton _btn1;
    public UIButton _btn2;
    public UIButton _btn3;
    public UIButton _btn4;
    public UIButton _btn5;
    public UIButton _btn6;
    public UIButton _btn7;
    public UIButton _btn8;
    public UIButton _btn9;
    public UIButton _btn10;

    public override void Initialize() {
        // This is set once, before any handler exists, so every instance entered from here uses
        // team group 100 unless something else changes the shared singleton before the click.
        Singleton<BattleInfo>.Instance.teamGroupID = 100;
        // Instance IDs run in order, from 700001 for _btn1 to 700010 for _btn10. The inner
        // delegate is handed to BattleInfo, which decides when to run it and switch to the
        // fighting scene.
        _btn1.onClick.Add(new EventDelegate(delegate ()
        {
            Singleton<BattleInfo>.Instance.EnterInstance(700001, delegate ()
            {
                Singleton<BattleInfo>.Instance.ToFightingScene(true);
            }, false);
        }));
        _btn2.onClick.Add(new EventDelegate(delegate ()
        {
            Singleton<BattleInfo>.Instance.EnterInstance(700002, delegate ()
            {
                Singleton<BattleInfo>.Instance.ToFightingScene(true);
            }, false);
        }));
        _btn3.onClick.Add(new EventDelegate(delegate ()
        {
            Singleton<BattleInfo>.Instance.EnterInstance(700003, delegate ()
            {
                Singleton<BattleInfo>.Instance.ToFightingScene(true);
            }, false);
        }));
        _btn4.onClick.Add(new EventDelegate(delegate ()
        {
            Singleton<BattleInfo>.Instance.EnterInstance(700004, delegate ()
            {
                Singleton<BattleInfo>.Instance.ToFightingScene(true);
            }, false);
        }));
        _btn5.onClick.Add(new EventDelegate(delegate ()
        {
            Singleton<BattleInfo>.Instance.EnterInstance(700005, delegate ()
            {
                Singleton<BattleInfo>.Instance.ToFightingScene(true);
            }, false);
        }));
        _btn6.onClick.Add(new EventDelegate(delegate ()
        {
            Singleton<BattleInfo>.Instance.EnterInstance(700006, delegate ()
            {
                Singleton<BattleInfo>.Instance.ToFightingScene(true);
            }, false);
        }));
        _btn7.onClick.Add(new EventDelegate(delegate ()
        {
            Singleton<BattleInfo>.Instance.EnterInstance(700007, delegate ()
            {
                Singleton<BattleInfo>.Instance.ToFightingScene(true);
            }, false);
        }));
        _btn8.onClick.Add(new EventDelegate(delegate ()
        {
            Singleton<BattleInfo>.Instance.EnterInstance(700008, delegate ()
            {
                Singleton<BattleInfo>.Instance.ToFightingScene(true);
            }, false);
        }));
        _btn9.onClick.Add(new EventDelegate(delegate ()
        {
            Singleton<BattleInfo>.Instance.EnterInstance(700009, delegate ()
            {
                Singleton<BattleInfo>.Instance.ToFightingScene(true);
            }, false);
        }));
        _btn10.onClick.Add(new EventDelegate(delegate ()
        {
            Singleton<BattleInfo>.Instance.EnterInstance(700010, delegate ()
            {
                Singleton<BattleInfo>.Instance.ToFightingScene(true);
            }, false);
        }));
    }

    public override string GetPath() {
        // Resource path of the prefab for this window; it must match where that prefab is stored.
        return "UILocal/Prefabs/Battle/UIIGee";
    }

    public override bool OnUndo() {
        OnClose();
        return true;
    }
}
