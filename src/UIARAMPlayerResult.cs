/*
 * Init shows or hides the win marker and the blue and red markers from its arguments, writes the
 * score, and hands each hero's record to its own UIARAMCharScore. ARAMPlayerRecord bundles the two
 * hero records and the score, so a caller can pass one side as a single object.
 */
using UnityEngine;

/// <summary>
/// One side of the ARAM result: the side's colour, whether it won, its score and its two heroes.
/// </summary>
public class UIARAMPlayerResult : MonoBehaviour
{
    public class ARAMPlayerRecord
    {
        public UIARAMCharScore.ARAMRecord m_Char1;
        public UIARAMCharScore.ARAMRecord m_Char2;
        public int m_iScore;

        public ARAMPlayerRecord(UIARAMCharScore.ARAMRecord char1, UIARAMCharScore.ARAMRecord char2, int score)
        {
            m_Char1 = char1;
            m_Char2 = char2;
            m_iScore = score;
        }
    }

    public UILabel m_Score;
    public GameObject m_Win;
    public GameObject m_Blue;
    public GameObject m_Red;
    public UIARAMCharScore m_CharScore1;
    public UIARAMCharScore m_CharScore2;

    public void Init(bool win, UIARAMResult.PlayerColor color, ARAMPlayerRecord record)
    {
        m_Win.SetActiveSafe(win);
        // A colour other than Blue or Red hides both markers.
        m_Blue.SetActiveSafe(color == UIARAMResult.PlayerColor.Blue);
        m_Red.SetActiveSafe(color == UIARAMResult.PlayerColor.Red);
        m_Score.text = record.m_iScore.ToString();
        m_CharScore1.Init(record.m_Char1);
        m_CharScore2.Init(record.m_Char2);
    }
}
