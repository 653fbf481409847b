using UnityEngine;

/// <summary>
/// Calls into the game's Android activity for what only the device knows.
/// </summary>
public static class AndroidCommonMethod
{
    private static AndroidJavaObject _Activity()
    {
        AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        return player.GetStatic<AndroidJavaObject>("currentActivity");
    }

    public static string GetPackageName()
    {
        return _Activity().Call<string>("getPackageName");
    }

    public static string GetVersionName()
    {
        return _Activity().Call<string>("GetVersionName");
    }

    public static bool IsSupportOpenGLES3()
    {
        return _Activity().Call<bool>("IsSupportOpenGLES3");
    }
}
