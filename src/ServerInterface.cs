/*
 * Static helpers that ask the Android activity for the app version, locale and language, falling
 * back to fixed defaults on other platforms. The locale and language methods reach the current
 * UnityPlayer activity and call its Java GetLocale or GetLanguage methods, then lowercase the
 * results. GetLanguage turns those codes into a tag, and GetLanguageWithLocale returns them
 * unchanged.
 */
using UnityEngine;
using System;

public class AppleStore
{
    public static string AppID = "id";
}

public class ServerInterface
{
    /// <summary>
    /// The private constructor leaves only the static members usable.
    /// </summary>
    private ServerInterface() { }

    // app version
    public static string Version()
    {
        // This default is returned on every platform other than Android.
        string tempVer = "1.0.0";

        if (Application.platform == RuntimePlatform.Android)
            tempVer = AndroidCommonMethod.GetVersionName();

        return tempVer;
    }

    // event version
    public static string VersionForReward()
    {
        return string.Empty;
    }

    public static void PurchaseItem(string strProductID)
    {
    }

    public static void QueryProduct(string strProductID)
    {
    }

    public static void ReleaseManager()
    {
    }

	public static string GetLocale()
	{
		// The locale comes back lowercased; it is empty off Android.
		Debug.Log("Getlocale");
		string locale = string.Empty;
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// Each call reaches the activity through UnityPlayer's static currentActivity field.
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			locale = jo.Call<string>("GetLocale").ToLower();
		}
		Debug.Log("locale:" + locale);
		return locale;
	}
	
    public static string GetLanguage()
    {
        string lang = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            string systemLang = jo.Call<string>("GetLanguage").ToLower();
            string systemLocale = jo.Call<string>("GetLocale").ToLower();
            Debug.Log("system language = " + systemLang + ", system locale = " + systemLocale);

            // Mapping: "ko" gives "ko-KR", "zh" with locale "cn" gives "zh-CN", and "zh" with "tw"
            // or "hk" gives "zh-TW". Anything else, such as "zh" with "sg" or "en", returns the
            // empty string.
            if (systemLang == "ko")
                lang = "ko-KR";
            else if (systemLang == "zh")
            {
                if (systemLocale == "cn")
                    lang = "zh-CN";
                else if (systemLocale == "tw" || systemLocale == "hk")
                    lang = "zh-TW";
            }
        }
        return lang;
    }

    public static string[] GetLanguageWithLocale()
    {
        string lang = string.Empty;
        string loc = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            string systemLang = jo.Call<string>("GetLanguage").ToLower();
            string systemLocale = jo.Call<string>("GetLocale").ToLower();
            Debug.Log("system language = " + systemLang + ", system locale = " + systemLocale);
            lang = systemLang;
            loc = systemLocale;
        }
        // The array always has two elements, language then locale, and both are empty off Android.
        return new string[2] { lang, loc };
    }

    public static string BundleVersion()
    {
        // Unlike Version, this calls AndroidCommonMethod without any platform check.
        return AndroidCommonMethod.GetVersionName();
    }
}
