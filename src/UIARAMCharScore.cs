using UnityEngine;

/// <summary>
/// One hero line of the ARAM result: kills and deaths of the hero.
/// </summary>
public class UIARAMCharScore : MonoBehaviour
{
    public class ARAMRecord
    {
        public Hero m_Hero;
        public int m_iKill;
        public int m_iDead;

        public ARAMRecord(Hero hero, int kill, int dead)
        {
            m_Hero = hero;
            m_iKill = kill;
            m_iDead = dead;
        }
    }

    public UILabel m_Kill;
    public UILabel m_Dead;

    public void Init(ARAMRecord record)
    {
        m_Kill.text = record.m_iKill.ToString();
        m_Dead.text = record.m_iDead.ToString();
    }
}
