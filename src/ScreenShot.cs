using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Takes a picture of the screen at the end of the frame, as PNG bytes and, when asked, a file in
/// the persistent data folder.
/// </summary>
public class ScreenShot : Singleton<ScreenShot>
{
    public class Info
    {
        /// <summary>The picture as PNG bytes.</summary>
        public byte[] TextureFile;
        /// <summary>Where the picture is saved, empty when not saved.</summary>
        public string TexturePath = string.Empty;
    }

    /// <param name="fileName">The file's name; null names it ScreenShot.png.</param>
    /// <param name="bSaveFile">Writes the picture to the file.</param>
    public void Capture(Action<Info> onCaptured, string fileName, bool bSaveFile)
    {
        StartCoroutine(_Capture(onCaptured, fileName ?? "ScreenShot.png", bSaveFile));
    }

    private IEnumerator _Capture(Action<Info> onCaptured, string fileName, bool bSaveFile)
    {
        yield return new WaitForEndOfFrame();
        Texture2D texture = new Texture2D(Screen.width, Screen.height);
        texture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        texture.Apply();
        Info info = new Info();
        info.TextureFile = texture.EncodeToPNG();
        if (bSaveFile)
        {
            TextureSave.SaveTextureToFile(texture, fileName);
            info.TexturePath = Path.Combine(Application.persistentDataPath, fileName);
        }
        onCaptured(info);
    }
}
