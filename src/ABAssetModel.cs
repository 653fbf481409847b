using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the assets a scene or the tables need and keeps them until released. There are no
/// asset bundles here: every asset comes from Resources, none is ever expired, and a load ends
/// inside the call that starts it.
/// </summary>
public class ABAssetModel
{
    /// <summary>
    /// Callbacks of a load: each failed path by its index in the list, the progress of each path,
    /// and the end of the whole list.
    /// </summary>
    public class Listener
    {
        public delegate void FnCompleteHandler(int index);
        public delegate void FnErrorHandler(int index, string error);
        public delegate void FnProgressHandler(int index, float progress);

        public FnCompleteHandler onLoadComplete;
        public FnErrorHandler onLoadError;
        public FnProgressHandler onLoadProgress;
    }

    private Dictionary<string, UnityEngine.Object> m_AssetMap = new Dictionary<string, UnityEngine.Object>();

    /// <summary>
    /// How many downloads run side by side.
    /// </summary>
    public int WorkerCount = 1;

    /// <summary>
    /// The paths whose cached copy is out of date: none, since nothing is cached.
    /// </summary>
    public static List<string> GetExpiredAssets()
    {
        return new List<string>();
    }

    /// <summary>
    /// Cancels the downloads of every model. Loads end inside the call that starts them, so none
    /// is ever left running.
    /// </summary>
    public static void CancelAll()
    {
    }

    /// <summary>
    /// Loads every path into this model; onLoadComplete gets the number of paths.
    /// </summary>
    public void InceptTask(List<string> paths, Listener listener)
    {
        for (int i = 0; i < paths.Count; i++)
        {
            UnityEngine.Object asset = Resources.Load(paths[i]);
            if (asset != null)
            {
                m_AssetMap[paths[i]] = asset;
            }
            else if (listener.onLoadError != null)
            {
                listener.onLoadError(i, "Asset not found: " + paths[i]);
            }
            if (listener.onLoadProgress != null)
            {
                listener.onLoadProgress(i, 1f);
            }
        }
        if (listener.onLoadComplete != null)
        {
            listener.onLoadComplete(paths.Count);
        }
    }

    /// <summary>
    /// Brings the paths into the download cache. Resources need no download, so each path is done
    /// at once.
    /// </summary>
    public void StartCaching(List<string> paths, Listener listener)
    {
        for (int i = 0; i < paths.Count; i++)
        {
            if (listener.onLoadProgress != null)
            {
                listener.onLoadProgress(i, 1f);
            }
        }
        if (listener.onLoadComplete != null)
        {
            listener.onLoadComplete(paths.Count);
        }
    }

    /// <summary>
    /// The asset of a path, loaded now when this model does not hold it; null when missing.
    /// </summary>
    public UnityEngine.Object GetAsset(string path)
    {
        UnityEngine.Object asset;
        if (!m_AssetMap.TryGetValue(path, out asset))
        {
            asset = Resources.Load(path);
            if (asset != null)
            {
                m_AssetMap.Add(path, asset);
            }
        }
        return asset;
    }

    public void GetAsset(string path, Action<UnityEngine.Object> onAsset)
    {
        onAsset(GetAsset(path));
    }

    /// <summary>
    /// Lets go of the assets held, and with unloadUnused frees those nothing uses.
    /// </summary>
    public void ReleaseAssetMap(bool unloadUnused)
    {
        m_AssetMap.Clear();
        if (unloadUnused)
        {
            Resources.UnloadUnusedAssets();
        }
    }
}
