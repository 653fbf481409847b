using System.IO;
using UnityEngine;

/// <summary>
/// Pictures kept as PNG files in the application's persistent data folder.
/// </summary>
public static class TextureSave
{
    /// <summary>
    /// The saved picture, or null when the file is missing or unreadable.
    /// </summary>
    public static Texture LoadTextureFromFile(string fileName)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);
        if (!File.Exists(path))
        {
            return null;
        }
        Texture2D texture = new Texture2D(2, 2);
        return texture.LoadImage(File.ReadAllBytes(path)) ? texture : null;
    }

    public static void SaveTextureToFile(Texture2D texture, string fileName)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName), texture.EncodeToPNG());
    }

    public static void RemoveClinetFile(string fileName)
    {
        File.Delete(Path.Combine(Application.persistentDataPath, fileName));
    }
}
