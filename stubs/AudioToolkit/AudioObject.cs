// Stand-in for Audio Toolkit's AudioObject: one playing instance of an audio item; playing until paused or stopped, nothing is heard.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
    private string m_audioID;
    private bool m_playing;
    internal bool m_stopped;

    public float volumeItem = 1f;

    public string audioID
    {
        get { return m_audioID; }
    }

    internal void Begin(string id, float volume)
    {
        m_audioID = id;
        volumeItem = volume;
        m_playing = true;
    }

    public bool IsPlaying()
    {
        return m_playing;
    }

    public void Play(float delay)
    {
        m_playing = true;
    }

    public void Pause()
    {
        m_playing = false;
    }

    public void Pause(float fadeOutTime)
    {
        Pause();
    }

    // Stopping ends the instance: it is no longer playing and its object is destroyed.
    public void Stop()
    {
        m_playing = false;
        m_stopped = true;
        Destroy(gameObject);
    }

    public void Stop(float fadeOutLength)
    {
        Stop();
    }
}
