using UnityEngine;

/// <summary>
/// Ticker near the bottom of the lobby screen that scrolls the server's marquee messages: the world
/// talk (MainPlayer.TalkInformation.TalkList), each message crossing Label from Width to the left
/// edge at Speed units a second, then the next one not shown yet; with none waiting the label
/// hides until one comes.
/// </summary>
public class UIMarquee : MonoBehaviour
{
    public UILabel Label;
    public float Speed = 120f;
    public float Width = 600f;

    private int m_iShown = 0;

    public void Init()
    {
        m_iShown = 0;
        _Next();
    }

    void Update()
    {
        if (Label == null)
        {
            return;
        }
        if (!Label.gameObject.activeSelf)
        {
            _Next();
            return;
        }
        Vector3 pos = Label.transform.localPosition;
        pos.x -= Speed * Time.deltaTime;
        Label.transform.localPosition = pos;
        if (pos.x < -Width - Label.width)
        {
            _Next();
        }
    }

    private void _Next()
    {
        System.Collections.Generic.List<TalkData> talks = Singleton<MainPlayer>.Instance.TalkInformation.TalkList;
        bool has = m_iShown < talks.Count;
        Label.gameObject.SetActiveSafe(has);
        if (has)
        {
            Label.text = talks[m_iShown].Name + ": " + talks[m_iShown].TalkText;
            Label.transform.localPosition = new Vector3(Width, 0f, 0f);
            m_iShown++;
        }
    }
}
