/*
 * Builds one fighting tutorial step from the FContent row keyed by id and index: its task kind,
 * two integer arguments, a ground position, a localization key and, for hero-creating steps, a
 * hero made when the row is read. FTutorialTable keeps these steps in order, runs them one by one
 * and sets IsDone as each is played or jumped over.
 */
using UnityEngine;

/// <summary>
/// One step of a fighting tutorial (a row of the FContent table).
/// </summary>
public class FContentTable
{
    public enum ETask
    {
        PressBtn,
        Walk,
        Talk,
        CtrlValue,
        ShowArrow,
        Focus,
        SetFaceTarget,
        SetActor,
        CtrlActor,
        FadeOut,
        CreateHero
    }

    public enum ECtrlValueType
    {
        /// <summary>
        /// Numbering starts at 1, so 0 matches no member.
        /// </summary>
        FullMP = 1,
        FullUC,
        ShowMovieScreen,
        HideMovieScreen,
        Complete,
        Complete2,
        Shift,
        UnDoShift,
        WaitTime,
        ForceCutscene
    }

    public enum ECtrlActor
    {
        SetPosition,
        SetRotation,
        In,
        Out,
        Skill1,
        Skill2,
        Skill3,
        ActiveAuto,
        MoveTo,
        FocusActor,
        FocusMainPC,
        SetActorName
    }

    public ETask eTask;
    public int TaskArg;
    public int TaskArg2;
    public Vector3 vector;
    public Hero hero;
    public string localizationID;
    /// <summary>
    /// Written by FTutorialTable.Update and JumpTo, not by this class.
    /// </summary>
    public bool IsDone;

    public FContentTable(int id, int index)
    {
        // A CreateHero step names its hero by HeroID; a position is "x,y,z".
        GUtTableKey1List<int> table = CommonData.Instance.mFContentTable;
        // A missing Task cell gives 0, which is PressBtn.
        eTask = (ETask)table.GetValue<int>(id, index, "Task", 0);
        TaskArg = table.GetValue<int>(id, index, "TaskArg", 0);
        TaskArg2 = table.GetValue<int>(id, index, "TaskArg2", 0);
        vector = Decode(table.GetValue<string>(id, index, "Vector", string.Empty));
        localizationID = table.GetValue<string>(id, index, "LocalizationID", string.Empty);
        if (eTask == ETask.CreateHero)
        {
            // For every other task, hero stays null.
            CharMaker.CreateHero(table.GetValue<int>(id, index, "HeroID", 0), out hero, false);
        }
    }

    /// <summary>
    /// Reads a position written as "x,y,z". An empty text gives Vector3.zero.
    /// </summary>
    public static Vector3 Decode(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return Vector3.zero;
        }
        string[] parts = text.Split(',');
        // "1.5,0,-2" gives (1.5, 0, -2); parts after the third are ignored.
        return new Vector3(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]));
    }
}
