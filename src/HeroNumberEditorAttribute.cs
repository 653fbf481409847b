/*
 * Field-only Unity PropertyAttribute carrying one editor name, which stays empty when the
 * parameterless constructor is used.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class HeroNumberEditorAttribute : PropertyAttribute
{
    public string editorName = string.Empty;

    public HeroNumberEditorAttribute(string EditorName)
    {
        this.editorName = EditorName;
    }

    public HeroNumberEditorAttribute()
    { }
}
