// Stand-in for Audio Toolkit's AudioCategory: a named group of audio items sharing one volume.
public class AudioCategory
{
    public string Name;
    public float Volume = 1f;
    public BetterList<AudioItem> AudioItems = new BetterList<AudioItem>();

    public AudioCategory(string name)
    {
        Name = name;
    }
}
