using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Animates queued bars each frame. Each entry moves from a start value by an added amount over a
/// duration.
/// </summary>
public class UIEXPBar : MonoBehaviour
{
    public abstract class UIDataBase
    {
        protected string m_sUISound = string.Empty;
        protected float m_Duration = 0.2f;
        public bool m_bActive = false;
        protected bool m_bPause = false;
        protected float m_fTimeStamp = 0f;
        protected AudioObject m_SoundObj = null;
        public System.Action m_fnOnFinish = null;
        protected UISprite m_Bar = null;
        protected UILabel m_Label = null;

        public UIDataBase(string sound, UISprite bar, UILabel label)
        {
            m_sUISound = sound;
            m_Bar = bar;
            m_Label = label;
        }

        /// <summary>
        /// Sets the duration and starts the sound only. The entry stays idle until m_bActive is set
        /// by UIEXPBar.Play or by the chain.
        /// </summary>
        public void Play(float duration)
        {
            m_Duration = duration;
            m_SoundObj = Singleton<GameSoundManager>.Instance.PlaySoundUI(m_sUISound, 0f, false);
        }

        public void Update(float timedelta)
        {
            if (!m_bActive)
                return;

            // Time stops while paused, so a bar held at full resumes from the same point.
            if (m_bPause)
                return;

            m_fTimeStamp += timedelta;

            bool ret = OnUpdate();

            // An entry ends only when OnUpdate returns true and the duration has passed. A frame
            // that just filled a bar returns false, so the entry cannot end on that frame.
            if (ret && m_fTimeStamp >= m_Duration)
            {
                m_bActive = false;

                if (m_SoundObj != null)
                    m_SoundObj.Stop();

                if (m_fnOnFinish != null)
                {
                    m_fnOnFinish();
                    m_fnOnFinish = null;
                }
            }
        }

        /// <summary>
        /// Dropping m_fnOnFinish means a skipped entry never starts the next one in the chain.
        /// </summary>
        public void Skip()
        {
            m_fTimeStamp = m_Duration;
            OnSkip();

            if (m_SoundObj != null)
                m_SoundObj.Stop();

            m_fnOnFinish = null;
        }

        protected abstract bool OnUpdate();
        protected abstract void OnSkip();
    }

    public class UIEXPBarData : UIDataBase
    {
        /// <summary>
        /// m_MaxExpList holds the capacity of each successive bar. m_iMaxListIndex is the bar index
        /// where the value stops and clamps. m_iListIndex counts bars already filled, so each fill
        /// fires onFull only once.
        /// </summary>
        public int m_iExp = 0;
        public List<int> m_MaxExpList = new List<int>();
        private int m_iMaxListIndex = 0;
        private int m_iListIndex = 0;
        public string m_sLabelBefore = string.Empty;
        public int m_iAddExp = 0;
        public System.Action<System.Action> m_fnBarFull;

        public UIEXPBarData(int exp, List<int> list, int maxIndex, string before, int add, string sound, UISprite bar, UILabel label, System.Action<System.Action> onBarFull)
            : base(sound, bar, label)
        {
            m_iExp = exp;
            m_MaxExpList = list;
            m_iMaxListIndex = maxIndex;
            m_sLabelBefore = before;
            m_iAddExp = add;
            m_fnBarFull = onBarFull;
        }

        protected override bool OnUpdate()
        {
            // The added amount grows linearly with time. For example, add 300 over 0.2 s gives 150
            // at 0.1 s.
            int newadd = (int)(m_iAddExp * Mathf.Clamp01(m_fTimeStamp / m_Duration));
            bool ret = SetEXP(newadd, () =>
            {
                if (m_fnBarFull != null)
                {
                    // 满条至此时暂停UIData
                    m_bPause = true;

                    // The sound stops while the game handles the full bar.
                    if (m_SoundObj != null)
                        m_SoundObj.Stop();

                    // The callback passed out resumes the entry. The sound restarts only if time
                    // remains.
                    m_fnBarFull(() =>
                    {
                        m_bPause = false;
                        // 仅在条滚动的过程中播放音效
                        if (m_fTimeStamp < m_Duration)
                        {
                            if (m_SoundObj != null && m_SoundObj.IsPlaying())
                                m_SoundObj.Stop();
                            // 继续播放音效
                            m_SoundObj = Singleton<GameSoundManager>.Instance.PlaySoundUI(m_sUISound, 0f, false);
                        }
                    });
                }
            });
            return ret;
        }

        protected override void OnSkip()
        {
            bool first = true;
            SetEXP(m_iAddExp, () =>
            {
                if (first)
                {
                    first = false;

                    if (m_fnBarFull != null)
                        m_fnBarFull(null);
                }
            });
        }

        /// <summary>
        /// Example: list [100,200], exp 80, add 150, maxIndex 2 gives 230. The first call fills bar
        /// 0, shows "100/100" and returns false. The next call passes bar 0 and shows "130/200",
        /// fill 0.65.
        /// </summary>
        private bool SetEXP(int add, System.Action onFull)
        {
            int newexp = m_iExp + add;
            for (int i = 0; i < m_MaxExpList.Count; ++i)
            {
                // From m_iMaxListIndex on, the value clamps to that bar's capacity and no further
                // fill is reported.
                if (i >= m_iMaxListIndex)
                {
                    if (newexp > m_MaxExpList[i])
                        newexp = m_MaxExpList[i];

                    m_Bar.fillAmount = 1f * newexp / m_MaxExpList[i];
                    m_Label.text = m_sLabelBefore + newexp.ToString() + "/" + m_MaxExpList[i].ToString();
                    return true;
                }

                if (newexp >= m_MaxExpList[i])
                {
                    newexp -= m_MaxExpList[i];
                    if (i >= m_iListIndex)
                    {
                        m_iListIndex = i + 1;
                        m_Bar.fillAmount = 1f;
                        m_Label.text = m_sLabelBefore + m_MaxExpList[i].ToString() + "/" + m_MaxExpList[i].ToString();

                        if (onFull != null)
                            onFull();
                        return false;
                    }
                }
                else
                {
                    m_Bar.fillAmount = 1f * newexp / m_MaxExpList[i];
                    m_Label.text = m_sLabelBefore + newexp.ToString() + "/" + m_MaxExpList[i].ToString();
                    return true;
                }
            }

            // Any value left after all bars is shown against the last capacity. An empty list
            // draws nothing.
            if (m_MaxExpList.Count > 0)
            {
                m_Bar.fillAmount = 1f * newexp / m_MaxExpList[m_MaxExpList.Count - 1];
                m_Label.text = m_sLabelBefore + newexp.ToString() + "/" + m_MaxExpList[m_MaxExpList.Count - 1].ToString();
            }
            return true;
        }

    }

    public class UIProgressBarData : UIDataBase
    {
        private int m_iProgress = 0;
        private int m_iAdd = 0;

        public UIProgressBarData(int pro, int add, string sound, UISprite bar, UILabel label)
            : base(sound, bar, label)
        {
            m_iProgress = pro;
            m_iAdd = add;
        }

        protected override bool OnUpdate()
        {
            // Progress is in percent. For example, 40 plus 30 at half the duration gives 55, fill
            // 0.55 and "55%".
            int newpro = m_iProgress + (int)(m_iAdd * Mathf.Clamp01(m_fTimeStamp / m_Duration));
            m_Bar.fillAmount = (float)(newpro / 100f);
            m_Label.text = newpro.ToString() + "%";
            return true;
        }

        protected override void OnSkip()
        {
            int newpro = m_iProgress + m_iAdd;
            m_Bar.fillAmount = (float)(newpro / 100f);
            m_Label.text = newpro.ToString() + "%";
        }
    }

    private List<UIDataBase> m_DataList = new List<UIDataBase>();

    /// <summary>
    /// EXP条，祝福条都需要有一个最大值和当前值，新的需求是需要在满条时暂停动画，直接在这里暂停显示
    /// </summary>
    /// <param name="exp"></param>
    /// <param name="list"></param>
    /// <param name="maxIndex"></param>
    /// <param name="title"></param>
    /// <param name="add"></param>
    /// <param name="sound"></param>
    /// <param name="bar"></param>
    /// <param name="label"></param>
    /// <param name="onBarFull"></param>
    public void AddUIEXPBar(int exp, List<int> list, int maxIndex, string title, int add, string sound, UISprite bar, UILabel label, System.Action<System.Action> onBarFull)
    {
        UIEXPBarData data = new UIEXPBarData(exp, list, maxIndex, title, add, sound, bar, label, onBarFull);
        m_DataList.Add(data);
    }

    /// <summary>
    /// 此条不需要等前一条遇阻后再播放，且无需暂停画面
    /// </summary>
    /// <param name="pro"></param>
    /// <param name="add"></param>
    /// <param name="sound"></param>
    /// <param name="bar"></param>
    /// <param name="label"></param>
    public void AddUIProgressBar(int pro, int add, string sound, UISprite bar, UILabel label)
    {
        UIProgressBarData data = new UIProgressBarData(pro, add, sound, bar, label);
        m_DataList.Add(data);
    }

    /// <summary>
    /// With all true, every entry runs at once and only the first entry's finish calls onFinish.
    /// With all false, entries run in order: each finish activates the next, and the last clears
    /// the list and calls onFinish.
    /// </summary>
    public void Play(bool all, float dur, System.Action onFinish)
    {
        // 如果是false就按照优先级播放 true按照可播状态播放
        foreach (var data in m_DataList)
            data.Play(dur);

        // With a duration of zero or less, onFinish runs right away, before any entry is
        // activated.
        if (dur <= 0) { if (onFinish != null) { onFinish(); } }

        if (all)
        {
            foreach (var data in m_DataList)
                data.m_bActive = true;
            if (m_DataList.Count > 0)
                m_DataList[0].m_fnOnFinish = onFinish;
        }
        else
        {
            if (m_DataList.Count > 0)
                m_DataList[0].m_bActive = true;
            for (int i = 0; i < m_DataList.Count; ++i)
                SetData(i, onFinish);
        }
    }

    void SetData(int index, System.Action onFinished)
    {
        // index is a parameter, so each closure refers to its own entry rather than a shared loop
        // variable.
        m_DataList[index].m_fnOnFinish = () =>
        {
            if (index + 1 < m_DataList.Count)
            {
                m_DataList[index + 1].m_bActive = true;
            }
            else
            {
                m_DataList.Clear();
                if (onFinished != null)
                    onFinished();
            }
        };
    }

    /// <summary>
    /// Every entry jumps to its end value. Finish callbacks are dropped, so the onFinish given to
    /// Play does not run.
    /// </summary>
    public void Skip()
    {
        foreach (var data in m_DataList)
            data.Skip();
        m_DataList.Clear();
    }

    void Update()
    {
        if (m_DataList != null && m_DataList.Count > 0)
        {
            // The last chained finish clears the list inside this loop. Count then becomes 0 and
            // the loop ends.
            for (int i = 0; i < m_DataList.Count; ++i)
            {
                var data = m_DataList[i];
                if (data.m_bActive)
                    data.Update(Time.deltaTime);
            }
        }
    }

    public void Clear()
    {
        Skip();
        m_DataList.Clear();
    }
}
