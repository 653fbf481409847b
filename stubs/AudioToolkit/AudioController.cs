// Stand-in for Audio Toolkit's AudioController: keeps categories, items, volumes and the audio objects playing; nothing is heard.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : SingletonMonoBehaviour<AudioController>
{
    public AudioCategory[] AudioCategories = new AudioCategory[0];

    private readonly Dictionary<string, AudioItem> m_items = new Dictionary<string, AudioItem>();
    private readonly List<AudioObject> m_objects = new List<AudioObject>();
    private AudioObject m_music;

    public static AudioCategory NewCategory(string categoryName)
    {
        AudioController controller = Instance;
        AudioCategory category = GetCategory(categoryName);
        if (category == null)
        {
            category = new AudioCategory(categoryName);
            AudioCategory[] grown = new AudioCategory[controller.AudioCategories.Length + 1];
            controller.AudioCategories.CopyTo(grown, 0);
            grown[grown.Length - 1] = category;
            controller.AudioCategories = grown;
        }
        return category;
    }

    public static AudioCategory GetCategory(string categoryName)
    {
        foreach (AudioCategory category in Instance.AudioCategories)
        {
            if (category.Name == categoryName)
            {
                return category;
            }
        }
        return null;
    }

    public static void SetCategoryVolume(string categoryName, float volume)
    {
        AudioCategory category = GetCategory(categoryName);
        if (category == null)
        {
            Debug.LogWarning("AudioController: no category " + categoryName);
            return;
        }
        category.Volume = volume;
    }

    public static AudioItem AddToCategory(AudioCategory category, AudioClip clip, string audioID)
    {
        AudioItem item = new AudioItem();
        item.Name = audioID;
        item.m_category = category;
        item.m_clip = clip;
        category.AudioItems.Add(item);
        Instance.m_items[audioID] = item;
        return item;
    }

    // Takes the item at index of its category out of use: its instances stop and its ID is free again.
    public static bool RemoveAudioItem(AudioItem item, int index)
    {
        BetterList<AudioItem> items = item.m_category != null ? item.m_category.AudioItems : null;
        if (items == null || index < 0 || index >= items.size || items.buffer[index] != item || !item.Actived)
        {
            return false;
        }
        Stop(item.Name, 0f);
        Instance.m_items.Remove(item.Name);
        item.Actived = false;
        return true;
    }

    public static bool IsValidAudioID(string audioID)
    {
        return Instance.m_items.ContainsKey(audioID);
    }

    /// <summary>
    /// In this stub delay and startTime are ignored and the object begins at once with only audioID
    /// and volume. Audio Toolkit instead waits delay seconds and starts the clip at startTime.
    /// </summary>
    public static AudioObject Play(string audioID, float volume, float delay, float startTime)
    {
        AudioController controller = Instance;
        AudioItem item;
        if (!controller.m_items.TryGetValue(audioID, out item))
        {
            Debug.LogWarning("AudioController: audio ID not found: " + audioID);
            return null;
        }

        List<AudioObject> running = controller._Running(audioID);
        for (int i = 0; item.MaxInstanceCount > 0 && i <= running.Count - item.MaxInstanceCount; ++i)
        {
            running[i].Stop();
        }

        AudioObject audioObject = new GameObject("AudioObject " + audioID).AddComponent<AudioObject>();
        audioObject.Begin(audioID, volume);
        controller.m_objects.Add(audioObject);
        return audioObject;
    }

    public static AudioObject PlayMusic(string audioID)
    {
        StopMusic();
        Instance.m_music = Play(audioID, 1f, 0f, 0f);
        return Instance.m_music;
    }

    public static void StopMusic()
    {
        if (Instance.m_music != null)
        {
            Instance.m_music.Stop();
        }
        Instance.m_music = null;
    }

    public static bool IsPlaying(string audioID)
    {
        foreach (AudioObject audioObject in Instance._Running(audioID))
        {
            if (audioObject.IsPlaying())
            {
                return true;
            }
        }
        return false;
    }

    public static void Stop(string audioID, float fadeOutLength)
    {
        foreach (AudioObject audioObject in Instance._Running(audioID))
        {
            audioObject.Stop(fadeOutLength);
        }
    }

    // The live instances of an audio ID, oldest first; stopped and destroyed ones are dropped.
    private List<AudioObject> _Running(string audioID)
    {
        m_objects.RemoveAll(o => o == null || o.m_stopped);
        return m_objects.FindAll(o => o.audioID == audioID);
    }
}
