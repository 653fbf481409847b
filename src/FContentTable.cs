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
    public bool IsDone;

    public FContentTable(int id, int index)
    {
        throw new System.NotImplementedException();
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
        return new Vector3(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]));
    }
}
