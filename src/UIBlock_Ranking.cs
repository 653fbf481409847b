/*
 * Fills one ranking row widget from a RankBlock: head icon, name, level, rank badge and score.
 * SetPlayer draws ordinary rows. SetSelf draws the viewer's own row the same way and also shows
 * the change since yesterday with an up or down arrow. Both pass rank and score to private helpers
 * that toggle the matching sprites and labels.
 */
using UnityEngine;

public class UIBlock_Ranking : MonoBehaviour
{
    public HeadIcon m_HeadIcon;
    public UILabel L_PlayerName;
    public UILabel L_PlayerLevel;
    public UILabel L_PlayerRank1;
    public UILabel L_PlayerRank2;
    public UISprite S_PlayerRank1;
    public UISprite S_PlayerRank2;
    public UISprite S_PlayerRank3;
    public UILabel L_PlayerScore;
    //以下為self
    public UILabel L_Yesterday;
    public UISprite S_Up;
    public UISprite S_Down;
    public UILabel L_compare;

    void SetRank(int iRank)
    {
        // Every badge and label is hidden first, so only the ones chosen below stay visible.
        S_PlayerRank1.gameObject.SetActiveSafe(false);
        S_PlayerRank2.gameObject.SetActiveSafe(false);
        S_PlayerRank3.gameObject.SetActiveSafe(false);
        L_PlayerRank1.gameObject.SetActiveSafe(false);
        L_PlayerRank2.gameObject.SetActiveSafe(false);
        switch(iRank)
        {
            // Ranks 1 to 3 show a medal sprite; the text set on the first label is not shown,
            // because that label is not reactivated.
            case 1:
                S_PlayerRank1.gameObject.SetActiveSafe(true);
                L_PlayerRank1.text = iRank.ToString();
                break;
            case 2:
                S_PlayerRank2.gameObject.SetActiveSafe(true);
                L_PlayerRank1.text = iRank.ToString();
                break;
            case 3:
                S_PlayerRank3.gameObject.SetActiveSafe(true);
                L_PlayerRank1.text = iRank.ToString();
                break;
            // Any other rank, including 0 or a negative one, shows both labels with the number,
            // e.g. rank 7 shows "7" twice.
            default:
                L_PlayerRank1.gameObject.SetActiveSafe(true);
                L_PlayerRank2.gameObject.SetActiveSafe(true);
                L_PlayerRank1.text = iRank.ToString();
                L_PlayerRank2.text = iRank.ToString();
                break;
        }
    }

    void SetScore(int iScore,int buttomnum = 0)
    {
        string ScoreTitle = string.Empty;
        // A positive button number takes the title from that row's "Score1" column of the rank
        // title table and localizes it.
        if(buttomnum > 0)
        {
            ScoreTitle = Localization.Get(CommonData.Instance.mRankTitleTable.GetValue<string>(buttomnum, "Score1"));
        }

        // Example: score 1500 with a title prints the title followed by "1500"; a score of 0
        // blanks the label.
        if(iScore !=0 )
        {
            L_PlayerScore.text = ScoreTitle + iScore.ToString();
        }
        else
        {
            L_PlayerScore.text = string.Empty;
        }
    }
	
    public void SetPlayer(RankBlock _block,int buttomnum = 0 ,bool isGuild = false)
    {
        if(isGuild)
        {
            m_HeadIcon.Init(_block.m_IconName);
        }
        else
        {
            // An empty icon name is written back into the block as "0" so it parses as a hero id;
            // guild rows pass the name through unchanged.
            if( _block.m_IconName == string.Empty )
            {
                _block.m_IconName = "0";
            }
            m_HeadIcon.Init(HeadIcon.IconType.Hero, System.Convert.ToInt32(_block.m_IconName));
        }


        L_PlayerName.text = _block.m_sPlayerName;
        L_PlayerLevel.text = _block.m_iPlayerLevel.ToString();

        SetRank(_block.m_iRank);
        SetScore(_block.m_iScore,buttomnum);
    }

    public void SetSelf(RankBlock _block, int buttomnum = 0, bool isGuild = false)
    {
        if(isGuild)
        {
            m_HeadIcon.Init(_block.m_IconName);
        }
        else
        {
            if(_block.m_IconName == string.Empty)
            {
                _block.m_IconName = "0";
            }
            m_HeadIcon.Init(HeadIcon.IconType.Hero, System.Convert.ToInt32(_block.m_IconName));
        }

        L_PlayerName.text = _block.m_sPlayerName;
        L_PlayerLevel.text = _block.m_iPlayerLevel.ToString();

        SetRank(_block.m_iRank);
        SetScore(_block.m_iScore, buttomnum);

        // A positive comparison shows the up arrow, a negative one the down arrow, and 0 shows
        // neither.
        L_compare.text = _block.CompareValue.ToString();

        L_Yesterday.gameObject.SetActiveSafe(true);
        S_Up.gameObject.SetActiveSafe(_block.CompareValue > 0);
        S_Down.gameObject.SetActiveSafe(_block.CompareValue < 0);
    }

    public void Show()
    {
        this.gameObject.SetActiveSafe(true);
    }

    public void Hide()
    {
        this.gameObject.SetActiveSafe(false);
    }
}
