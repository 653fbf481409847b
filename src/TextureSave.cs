/// <summary>
/// Pictures kept as PNG files in the application's persistent data folder.
/// </summary>
public static class TextureSave
{
    /// <summary>
    /// The saved picture, or null when the file is missing or unreadable.
    /// </summary>
    public static UnityEngine.Texture LoadTextureFromFile(string fileName)
    {
        throw new System.NotImplementedException();
    }

    public static void SaveTextureToFile(UnityEngine.Texture2D texture, string fileName)
    {
        throw new System.NotImplementedException();
    }

    public static void RemoveClinetFile(string fileName)
    {
        throw new System.NotImplementedException();
    }
}
