/*
 * Field-only Unity PropertyAttribute, at most one per field, carrying a display name, a Type, and
 * per-constructor extras: either a method name with a runInEditor flag, or a showVectorMagnitude
 * flag. Fields a constructor does not take keep their defaults of empty, null or false.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class GUINameAttribute : PropertyAttribute
{
    public string editorName = string.Empty;
    public Type type = null;
    public string methodName = string.Empty;
    public bool runInEditor = false;
    public bool showVectorMagnitude = false;

    public GUINameAttribute(string EditorName, Type Type)
    {
        this.editorName = EditorName;
        this.type = Type;
    }

    public GUINameAttribute(string EditorName , Type Type , string MethodName , bool RunInEditor = false)
    {
        this.editorName = EditorName;
        this.type = Type;
        this.methodName = MethodName;
        this.runInEditor = RunInEditor;
    }

    public GUINameAttribute(string EditorName, Type Type, bool ShowVectorMagnitude)
    {
        this.editorName = EditorName;
        this.type = Type;
        this.showVectorMagnitude = ShowVectorMagnitude;
    }
}
