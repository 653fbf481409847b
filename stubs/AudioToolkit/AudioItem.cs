// Stand-in for Audio Toolkit's AudioItem: one playable sound, registered under its audio ID in a category.
public class AudioItem
{
    public enum LoopMode
    {
        DoNotLoop,
        LoopSubitem
    }

    public string Name;
    public LoopMode Loop = LoopMode.DoNotLoop;
    // 0 means no limit; past the limit the oldest instance of the item is stopped.
    public int MaxInstanceCount;
    // False once the item was removed from the controller; its slot in the category stays.
    public bool Actived = true;
    internal AudioCategory m_category;
    internal UnityEngine.AudioClip m_clip;
}
