/*
 * Drives the player's use of cutscene objects through a three-state machine: Check, Auto, then
 * End. While in Check, UpdateCutsceneObject looks for an object whose box contains the player; on
 * a hit it disables auto AI, adds a CharElevatorAI, walks the player to the object's mainPCRef
 * point and moves to Auto. When the walk finishes, MoveToCallback attaches the player or starts
 * the secret-way path, plays the exit, hides the markers and moves to End. PlayIn handles arriving
 * by elevator, and its clip callback runs _Clear to restore control. Init must supply the object
 * array before the other methods are called.
 */
using UnityEngine;

public class CutsceneObjectManager
{
    enum ECutsceneState
    {
        Check,
        Auto,
        End,
    }

    CutsceneObject[] cutsceneObjects;
    CharController InterActPC;                      // 啟用操作的 MainPC
    ECutsceneState eCutsceneState;
    CutsceneObject currentCutsceneObject;           // 當前 CutsceneObject

    public void Init(CutsceneObject[] cutsceneObjects)
    {
        this.cutsceneObjects = cutsceneObjects;
        eCutsceneState = ECutsceneState.Check;
    }

    void _Clear()
    {
        // Undoes the cutscene setup: unparents the player, lets height follow terrain again,
        // re-applies the position, removes the elevator AI and turns auto AI and normal UI back
        // on.
        InterActPC.UnityTransform.parent = null;
        InterActPC.canUpdateHeight = true;
        InterActPC.cutscene = false;
        InterActPC.SetPosition(InterActPC.Position);
        Object.Destroy((InterActPC as PCController).charElevatorAI);
        TELRIRELMainController.Instance.SetAutoAIEnable(TELRIRELMainController.EAutoAIEnable.Cutscene, true);
        TELRIRELMainController.Instance.GameUI.IsUseCutsceneObject(false);
        InterActPC = null;
    }

    public void Clear()
    {
        // Guards against running _Clear twice, since _Clear nulls InterActPC.
        if (InterActPC == null) return;

        _Clear();
    }

    CutsceneObject GetCutsceneObject(Vector3 position)
    {
        // Returns the first object in array order whose box contains the position, so array order
        // settles overlapping boxes.
        foreach (var e in cutsceneObjects)
        {
            if (!e.Check(position))
                continue;
            return e;
        }

        return null;
    }

    public CutsceneObject GetCutsceneObject(CutsceneObject.EType eCutsceneType)
    {
        foreach (var e in cutsceneObjects)
        {
            if (e.eType == eCutsceneType)
                return e;
        }
        return null;
    }

    /// <summary>
    /// 更新是否有 CutsceneObject
    /// </summary>
    public bool UpdateCutsceneObject(CharController mainPC)
    {
        if (cutsceneObjects == null)
            return false;

        // Only the Check state can start a cutscene; Auto and End return false until Init sets
        // Check again.
        switch (eCutsceneState)
        {
            case ECutsceneState.Check:
                currentCutsceneObject = GetCutsceneObject(mainPC.Position);
                if (currentCutsceneObject != null)
                {
                    InterActPC = mainPC;

                    TELRIRELMainController.Instance.SetAutoAIEnable(TELRIRELMainController.EAutoAIEnable.Cutscene, false);

                    TELRIRELMainController.Instance.GameUI.IsUseCutsceneObject(true);

                    CharElevatorAI charPCAI = mainPC.gameObject.AddComponent<CharElevatorAI>();
                    (mainPC as PCController).charElevatorAI = charPCAI;

                    charPCAI.Init();

                    Grid grid = TELRIRELMainController.Instance.GridSystem.GetGrid(currentCutsceneObject.mainPCRef.transform.position);
                    // Walks to the grid's path-finding position when a grid exists there,
                    // otherwise straight to the raw mainPCRef position.
                    charPCAI.MoveTo(grid != null ? grid.PathFindPos : currentCutsceneObject.mainPCRef.transform.position, MoveToCallback);

                    TELRIRELMainController.Instance.GameUI.ToggleHUD(false, true, false);

                    // Leaving Check keeps later updates from starting the same cutscene again
                    // while the player is walking.
                    eCutsceneState = ECutsceneState.Auto;
                    TELRIRELMainController.Instance.Dungeon.eCutsceneType = currentCutsceneObject.eType;
                    return true;
                }
                break;
        }

        return false;
    }

    void MoveToCallback()
    {
        InterActPC.canUpdateHeight = false;
        InterActPC.cutscene = true;

        // Elevator and trap hole carry the player by parenting; the secret way gets the path and
        // the exit clip's length for the AI to follow.
        switch (currentCutsceneObject.eType)
        {
            case CutsceneObject.EType.Elevator:
            case CutsceneObject.EType.TrapHole:
                currentCutsceneObject.Attach(InterActPC.gameObject);
                break;
            case CutsceneObject.EType.SecretWay:
                (InterActPC as PCController).charElevatorAI.StartSecretWay(currentCutsceneObject.path,
                                                                           currentCutsceneObject.animation[currentCutsceneObject.animationOutClip.name].length);
                break;
        }

        currentCutsceneObject.PlayOut();
        // Markers are hidden before the state becomes End, because ShowCutsceneConvey returns
        // early once End is set.
        ShowCutsceneConvey(false);
        eCutsceneState = ECutsceneState.End;
    }

    public void PlayIn(CharController mainPC, CutsceneObject.EType eCutsceneType)
    {
        currentCutsceneObject = GetCutsceneObject(eCutsceneType);

        if (currentCutsceneObject == null)
            return;

        // Only the elevator has an entry sequence; other types only update currentCutsceneObject
        // and return.
        switch (eCutsceneType)
        {
            case CutsceneObject.EType.Elevator:
                {
                    InterActPC = mainPC;

                    TELRIRELMainController.Instance.SetAutoAIEnable(TELRIRELMainController.EAutoAIEnable.Cutscene, false);

                    TELRIRELMainController.Instance.GameUI.IsUseCutsceneObject(true);

                    TELRIRELMainController.Instance.GameUI.ToggleHUD(false, true, false);

                    // 設定為不跟著Terrain走位移y
                    InterActPC.canUpdateHeight = false;
                    InterActPC.cutscene = true;
                    currentCutsceneObject.Attach(InterActPC.gameObject);

                    // The grid is refreshed after parenting, because the player's position now
                    // follows the elevator.
                    InterActPC.UpdateGrid();

                    // Control returns only after the entry clip's length has passed.
                    currentCutsceneObject.PlayIn(() =>
                    {
                        _Clear();
                        TELRIRELMainController.Instance.GameUI.ToggleHUD(/*canSkill*/true, true, true);
                        TELRIRELMainController.Instance.Dungeon.eCutsceneType = CutsceneObject.EType.None;
                    });
                }
                break;
        }
    }

    public void ShowCutsceneConvey(bool value)
    {
        // After End the markers stay in their last state.
        if (eCutsceneState == ECutsceneState.End)
            return;

        foreach (var obj in cutsceneObjects)
        {
            obj.convey.SetActive(value);
            if (value)
            {
                obj.PlayConveySound();
            }
        }
    }

    /// <summary>
    /// [Client端控制顯示與否的條件]能否使用 CutsceneObject
    /// </summary>
    public bool CanUseCutsceneObject(Vector3 position, ref Vector3 conveyPosition)
    {
        // Reports use only while in Check; conveyPosition is written only when true is returned.
        if (eCutsceneState != ECutsceneState.Check)
            return false;

        CutsceneObject co = GetCutsceneObject(position);
        if (co == null)
            return false;

        conveyPosition = co.convey.transform.position;
        return true;
    }
}
