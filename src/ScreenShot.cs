using System;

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
        throw new NotImplementedException();
    }
}
