/*
 * Routes messages to the Unity console according to the static DebugMode. init sets that mode to
 * All or Error, depending on whether CommonData enables the DebugInfo version flag. Each logging
 * method checks the mode on its own, so the modes work as separate filters rather than ordered
 * levels. The Conditional methods are compiled out, call and arguments, unless UNITY_EDITOR is
 * defined.
 */
using UnityEngine;
using System.Diagnostics;

public static class DebugFight
{
    public  enum   DebugModeType
    {
        None,
        Error,          //只显示Error消息
        ErrorWarning,   //只显示Error和warning消息
        NoWarning,      //显示所有Error和Log
        Develop,        //测试
        All,            //所有
    }
    /// <summary>
    /// The mode stays All until init is called.
    /// </summary>
    public static DebugModeType DebugMode = DebugModeType.All;

    public static void init()
    {
        if (CommonData.Instance.IsVersionEnable(VersionControl.DebugInfo))
        {
            DebugMode = DebugModeType.All;
        }
        else
        {
            DebugMode = DebugModeType.Error;
        }
    }

    public static void LogTemp(object message)
    {
        // This prints only in Develop mode, not in All.
        if (DebugMode == DebugModeType.Develop)
        {
            UnityEngine.Debug.Log(message);
        }
    }

    public static void Log(object message)
    {
        // Plain logs are dropped in Error, ErrorWarning and Develop modes.
        if (DebugMode == DebugModeType.All || DebugMode == DebugModeType.NoWarning)
        {
            UnityEngine.Debug.Log(message);
        }
    }

    public static void LogError(object message)
    {
        // Errors print in every mode except None.
        if (DebugMode == DebugModeType.All || DebugMode == DebugModeType.Error || DebugMode == DebugModeType.ErrorWarning || DebugMode == DebugModeType.Develop || DebugMode == DebugModeType.NoWarning)
        {
            UnityEngine.Debug.LogError(message);
        }  
    }

    public static void LogWarning(object message)
    {
        // Warnings are dropped in Error and NoWarning modes.
        if (DebugMode == DebugModeType.All || DebugMode == DebugModeType.Develop || DebugMode == DebugModeType.ErrorWarning)
        {
            UnityEngine.Debug.LogWarning(message);
        }
    }

    public static void LogException(System.Exception ex)
    {
        // Exceptions print only in All, Error, Develop and ErrorWarning modes.
        if (DebugMode == DebugModeType.All || DebugMode == DebugModeType.Error ||DebugMode == DebugModeType.Develop || DebugMode == DebugModeType.ErrorWarning)
        {
            UnityEngine.Debug.LogException(ex);
        }
    }

    [Conditional("UNITY_EDITOR")]
    public static void LogErrorEditor(object message)
    {
        UnityEngine.Debug.LogError(message);
    }

    [Conditional("UNITY_EDITOR")]
    public static void LogWarningEditor(object message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    [Conditional("UNITY_EDITOR")]
    public static void LogEditor(object message)
    {
        UnityEngine.Debug.Log(message);
    }

    /// <summary>
    /// 仅内部调试使用,断言条件成立
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void Assert(bool condition)
    {
        if (condition == false)
        {
            UnityEngine.Debug.LogError("Assert == false .");
        }
    }

    [Conditional("UNITY_EDITOR")]
    public static void DrawLine(UnityEngine.Vector3 start, UnityEngine.Vector3 end, UnityEngine.Color color)
    {
        UnityEngine.Debug.DrawLine(start, end, color);
    }
}
