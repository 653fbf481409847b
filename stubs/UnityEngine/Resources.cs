// Stand-in for UnityEngine.Resources: text assets from Engine.ResourcesFolder, other assets from Engine.PrefabResolver.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] s_textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        // The asset at the path if it is of the type; null when there is none, as in Unity.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = LoadText(path);
                if (text != null)
                {
                    return text;
                }
            }
            Object asset = Engine.LoadAsset(path);
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        private static TextAsset LoadText(string path)
        {
            if (string.IsNullOrEmpty(Engine.ResourcesFolder))
            {
                return null;
            }
            Object cached = Engine.CachedAsset("text:" + path);
            if (cached != null)
            {
                return (TextAsset)cached;
            }
            foreach (string extension in s_textExtensions)
            {
                string file = Path.Combine(Engine.ResourcesFolder, path + extension);
                if (File.Exists(file))
                {
                    TextAsset text = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                    Engine.CacheAsset("text:" + path, text);
                    return text;
                }
            }
            return null;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            Engine.UnloadAsset(assetToUnload);
        }

        // Drops the loaded assets; a later Load gets them anew.
        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unlike Unity, which frees only assets nothing references and finishes over later
            // frames, this drops every loaded asset, and the operation is already done when it is
            // returned.
            Engine.UnloadAllAssets();
            AsyncOperation operation = new AsyncOperation();
            operation.Finish();
            return operation;
        }
    }
}
