// Stand-in for UnityEngine.HideFlags: editor visibility and saving of an object (kept, no effect headless).
namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSave = 4,
        NotEditable = 8,
        HideAndDontSave = 13
    }
}
