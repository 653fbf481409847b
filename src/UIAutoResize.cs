using UnityEngine;

/// <summary>
/// Screen measures of the UI in the virtual units of CUIManager (640 or 768 high): the screen
/// centre, the UI units per pixel and the scale of HUD buttons.
/// </summary>
public static class UIAutoResize
{
    /// <summary>
    /// Scale of HUD buttons; their layout steps are multiplied by it.
    /// </summary>
    public static float BtnRate = 1.0f;

    /// <summary>
    /// Shortest slash, in pixels, that HUDQTE takes for a stroke.
    /// </summary>
    public static float SmallStep = 20.0f;

    public static Vector2 ScreenCenter
    {
        get
        {
            CUIManager uiMgr = Singleton<CUIManager>.Instance;
            return new Vector2(uiMgr.GetScreenWidth() * 0.5f, uiMgr.GetScreenHeight() * 0.5f);
        }
    }

    /// <summary>
    /// UI units per screen pixel.
    /// </summary>
    public static float UIScale
    {
        get { return (float)Singleton<CUIManager>.Instance.GetScreenHeight() / Screen.height; }
    }

    public static float sqrSmallStep
    {
        get { return SmallStep * SmallStep; }
    }
}
