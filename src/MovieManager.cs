using System;
using UnityEngine;

/// <summary>
/// Plays the game's movies: the login screen's background movie and the story movies, drawn on
/// MovieUIPanel. Dialogs and menus are shown through PauseAction and StopAction so that they do
/// not run under a playing movie.
/// </summary>
public class MovieManager : Singleton<MovieManager>
{
    private UIPanel m_MovieUIPanel;
    private string m_sMovie;
    private bool m_bPlaying;

    public UIPanel MovieUIPanel
    {
        get
        {
            if (m_MovieUIPanel == null)
            {
                GameObject go = new GameObject("MovieUIPanel");
                go.transform.parent = transform;
                m_MovieUIPanel = go.AddComponent<UIPanel>();
            }
            return m_MovieUIPanel;
        }
    }

    /// <param name="depth">The depth it is drawn at; -1 draws it behind everything.</param>
    public void PlayMovie(string fileName, Action onFinished, Action onSkip, string subtitle, float depth, bool loop)
    {
        m_sMovie = fileName;
        MovieUIPanel.depth = (int)depth;
        MovieUIPanel.gameObject.SetActive(true);
        m_bPlaying = true;
        // No video is decoded here, so a movie that does not loop has no frame to show and ends at once.
        if (!loop)
        {
            Close();
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }

    /// <summary>
    /// Goes on with the movie that was stopped.
    /// </summary>
    public void Play()
    {
        m_bPlaying = m_sMovie != null;
    }

    public void Stop()
    {
        m_bPlaying = false;
    }

    /// <summary>
    /// Stops the movie and takes it off the screen.
    /// </summary>
    public void Close()
    {
        Stop();
        m_sMovie = null;
        if (m_MovieUIPanel != null)
        {
            m_MovieUIPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs fn with the movie held, then lets it go on as it was.
    /// </summary>
    public void PauseAction(Action fn)
    {
        bool playing = m_bPlaying;
        m_bPlaying = false;
        fn();
        m_bPlaying = playing;
    }

    /// <summary>
    /// Stops the movie, then runs fn.
    /// </summary>
    public void StopAction(Action fn)
    {
        Stop();
        fn();
    }
}
