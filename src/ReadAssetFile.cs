/// <summary>
/// Reads an asset by its path; with no asset bundles here, every asset comes from Resources.
/// </summary>
public static class ReadAssetFile
{
    public static UnityEngine.Object Load(string path)
    {
        return UnityEngine.Resources.Load(path);
    }
}
