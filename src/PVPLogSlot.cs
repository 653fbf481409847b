/*
 * Fills one row of the PVP battle log with the opponent's face, name, level and time, a win or
 * lose badge, and the rank change as an arrow and a coloured number. The caller sets m_acID,
 * IsPVP, RevengeFinish and logTimeStamp before Init, and they decide whether the revenge button
 * appears. Pressing it sends the opponent id to the server; a state of 1 opens the opponent info
 * window built from the reply, with this row's log time and reset callbacks passed on.
 */
using UnityEngine;

public class PVPLogSlot : MonoBehaviour
{
    public HeadIcon Icon;
    public UISprite winsprite;
    public UISprite arrowsprite;
    public UILabel time;
    public UILabel m_name;
    public UILabel level;
    public UILabel rank;
    public GameObject go;
    public UIButton revengeBtn;
    public int m_acID;
    public bool IsPVP = false;
    public string logTimeStamp = string.Empty;
    /// <summary>
    /// Starts true, so the revenge button stays hidden unless the caller clears this flag.
    /// </summary>
    public bool RevengeFinish = true;

    string winSpriteName = "ID_UI_p40";
    string loseSpriteName = "ID_UI_p41";
    string winarrow = "ID_frame_12_2a";
    string losearrow = "ID_frame_12a";

    /// <summary>
    /// Passed on unchanged to the opponent info window opened by a revenge request.
    /// </summary>
    public System.Action<System.Action> resetCDtime;
    public System.Action<System.Action> resetCount;

    public void Init(string time, string name, string level, int rank, string iconName, bool win)
    {
        // iconName must hold a numeric hero id, since it is converted to an int to look up the
        // icon.
        Icon.Init(CommonData.Instance.HeroIDtoIcon(System.Convert.ToInt32(iconName)));
        m_name.text = name;
        this.level.text = level;
        this.time.text = time;

        string tstr = string.Empty;

        // The number shown is the size of the change without sign, and a change of 0 hides both
        // the arrow and the number.
        tstr = Mathf.Abs(rank).ToString();
        if (tstr == "0")
        {
            arrowsprite.gameObject.SetActiveSafe(false);
            this.rank.gameObject.SetActiveSafe(false);
        }
        else
        {
            arrowsprite.gameObject.SetActiveSafe(true);
            this.rank.gameObject.SetActiveSafe(true);
        }

        // Only a positive change uses the up arrow sprite; zero and negative changes use the other
        // one.
        if (rank > 0)
        {
            arrowsprite.spriteName = winarrow;
        }
        else
        {
            arrowsprite.spriteName = losearrow;
        }
        if (win)
        {
            winsprite.spriteName = winSpriteName;
            this.rank.text = tstr;
            this.rank.color = Color.green;
        }
        else
        {
            winsprite.spriteName = loseSpriteName;
            this.rank.text = tstr;
            this.rank.color = Color.red;
        }

        // Adding the handler only when the list is empty keeps repeated Init calls on a reused row
        // from stacking revenge requests.
        if (revengeBtn.onClick.Count == 0)
        {
            revengeBtn.onClick.Add(new EventDelegate(OnRevenge));
        }

        // Revenge is offered only for a lost PVP battle that cost rank and has not been marked
        // finished.
        if (!win && rank < 0 && !RevengeFinish && IsPVP)
        {
            revengeBtn.gameObject.SetActiveSafe(true);
        }
        else
        {
            revengeBtn.gameObject.SetActiveSafe(false);
        }
    }

    void OnRevenge()
    {
        // A row without a positive opponent id sends no request.
        if (m_acID <= 0)
        {
            return;
        }

        System.Collections.Generic.Dictionary<string, object> view = new System.Collections.Generic.Dictionary<string, object>();
        view.Add("oppID", m_acID);
        CUIWebService.RequestWithConnectUI("arena/getrenvenge", MiniJSON.Json.Serialize(view), true, true, delegate (WebService.CWebServiceResult result)
        {
            if (result.jsonValue.Get<int>("errorcode") > 0)
            {
                CUIManager.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"), null);
            }
            else
            {
                var json = result.jsonValue.GetMap();

                // The state is compared as text: 2 and 3 each show their own message, 1 opens the
                // opponent info, and any other value does nothing.
                if (json["state"].ToString() == "2")
                {
                    CUIManager.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI20284"), null);
                }
                else if (json["state"].ToString() == "3")
                {
                    CUIManager.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI20285"), null);
                }
                else if (json["state"].ToString() == "1")
                {
                    var data = json["data"] as System.Collections.Generic.Dictionary<string, object>;

                    showoppinfo(data);
                }
            }
        });
    }

    /// <summary>
    /// Builds at most three team members from the reply's team list and pads the team with nulls up
    /// to three, so two heroes become [h1, h2, null]. When team is null, the list stays empty and
    /// power stays 0.
    /// </summary>
    private void showoppinfo(System.Collections.Generic.Dictionary<string, object> data)
    {
        GameObject tgo = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/PVPOpponentInfo", true, false, false, false);
        if (tgo != null)
        {
            PVPOpponentInfo infopanel = tgo.GetComponent<PVPOpponentInfo>();
            int power = 0;
            System.Collections.Generic.List<Hero> team = new System.Collections.Generic.List<Hero>();
            if (data["team"] != null)
            {
                var ja = data["team"] as System.Collections.Generic.List<object>;

                for (int i = 0; i < 3; ++i)
                {
                    if (i < ja.Count)
                    {
                        var item = ja[i] as System.Collections.Generic.Dictionary<string, object>;

                        Hero temph = new Hero(
                            System.Convert.ToInt32(item["id"]),
                            System.Convert.ToInt32(item["rk"]),
                            System.Convert.ToInt32(item["level"]),
                            System.Convert.ToInt32(item["star"])
                        );

                        temph.m_iNowskin = System.Convert.ToInt32(item["nowskin"]);

                        // ChessBoardPower and relicPower are added once per hero inside the loop.
                        // With hero powers 1000 and 1200, no team level bonus, a board power of 50
                        // and a relic power of 30, the total is 1000+50+30 + 1200+50+30 = 2360.
                        power += System.Convert.ToInt32(item["power"]);
                        power += temph.GetLevelTeamAddPower(System.Convert.ToInt32(data["teamLevel"]));
                        power += System.Convert.ToInt32(data["ChessBoardPower"]);
                        power += System.Convert.ToInt32(data["relicPower"]);
                        team.Add(temph);
                    }
                    else
                    {
                        team.Add(null);
                    }
                }
            }

            infopanel.oppID = m_acID;
            infopanel.logtime = logTimeStamp;
            // The cooldown end is the local clock plus the reply's timer in seconds.
            infopanel.CDTime = System.DateTime.Now.AddSeconds(System.Convert.ToInt32(data["timer"]));
            infopanel.Init(
                CommonData.Instance.HeroIDtoIcon(System.Convert.ToInt32(data["iconName"])),
                data["rank"].ToString(),
                data["name"].ToString(),
                data["pvpRank"].ToString(),
                data["winCount"].ToString(),
                data["guildName"].ToString(),
                team, power, true);
            infopanel.resetCDtime = resetCDtime;
            infopanel.resetCount = resetCount;
        }
    }
}
