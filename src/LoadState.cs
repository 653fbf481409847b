/// <summary>
/// Steps of a scene's loading.
/// </summary>
public static class LoadState
{
    /// <summary>
    /// Readies the assets loaded for the scene before it starts.
    /// </summary>
    public static void PrepareLoadedAssets()
    {
        // What the loading left unused is freed before the scene starts.
        UnityEngine.Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
