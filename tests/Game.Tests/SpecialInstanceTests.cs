using UnityEngine;
using Xunit;

// The special instances (cave, festival, the battle launcher) from the lobby as the host wires them.
[Collection("Engine")]
public class SpecialInstanceTests
{
    private static string Label(string path)
    {
        return GameObject.Find(path).GetComponent<UILabel>().text;
    }

    [Fact]
    public void The_cave_lists_its_stages_refuses_a_locked_level_and_a_team_enters_an_open_one()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Cave");
            HostRun.Frames(3);
            Assert.Equal("The Deep Cave", Label("Stage9001/m_ActivityName"));
            run.Tap("Stage9002");
            Assert.Null(GameObject.Find("UISelectDifficult"));

            run.Tap("Stage9001");
            HostRun.Frames(3);
            Assert.Equal("UI20004[5DFF00]3", Label("UISelectDifficult/Timescount"));
            Assert.Null(GameObject.Find("Level_3"));
            run.Tap("Level_2");
            Assert.Contains("UI1007", run.Screen());
            Assert.Null(GameObject.Find("UILevelInfo"));

            run.Tap("Level_1");
            HostRun.Frames(2);
            Assert.Equal("Cave 1 The Mouth", Label("UILevelInfo/LevelTitle"));
            run.Tap("ReadyBtn");
            HostRun.Frames(2);
            run.Tap("FightButton");
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.Stamina == 54);
            Assert.NotNull(GameObject.Find("UILoading"));
        }
    }

    [Fact]
    public void The_festival_opens_its_stage_with_the_activitys_tries()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/HolyNight");
            HostRun.Frames(3);
            Assert.Equal("Holy Night", Label("UISelectDifficult/Title"));
            Assert.Equal("UI20004[5DFF00]2", Label("UISelectDifficult/Timescount"));
            run.Tap("Level_1");
            HostRun.Frames(2);
            Assert.Equal("Holy Night 1 The Square", Label("UILevelInfo/LevelTitle"));
        }
    }

    [Fact]
    public void The_battle_launcher_enters_its_instance_with_its_own_team()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/UIIGee");
            run.Tap("UIIGee/_btn1");
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.Stamina == 54);
            Assert.Equal(100, Singleton<BattleInfo>.Instance.teamGroupID);
            Assert.NotNull(GameObject.Find("UILoading"));
        }
    }

    [Fact]
    public void The_activity_quests_loaded_at_login_give_a_finished_quests_reward_once()
    {
        using (HostRun run = HostRun.InLobby())
        {
            uint gem = Singleton<MainPlayer>.Instance.Gem;
            run.Tap("MenuPanel/ActivityQuest");
            HostRun.Frames(3);
            Assert.Equal("Festival Trials", Label("UIActivityQuest/MainContent"));
            Assert.Equal("30/40", Label("QuestWrap/Cell1/m_value"));
            Assert.Null(GameObject.Find("QuestWrap/Cell1/showgo/m_btn"));

            run.Tap("QuestWrap/Cell0/showgo/m_btn");
            HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
            run.Tap("ItemRewardDialog/OKBtn");
            HostRun.Frames(3);
            Assert.Equal(gem + 50, Singleton<MainPlayer>.Instance.Gem);
            Assert.Equal("UI220003", Label("QuestWrap/Cell1/notBtnLabel"));
        }
    }

    [Fact]
    public void The_expedition_map_opens_only_the_current_door_and_a_team_enters_its_level()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Expedition");
            HostRun.Frames(30);
            run.Tap("RestartBtn");
            Assert.NotNull(GameObject.Find("WindowDialog"));
            run.Tap("WindowDialog/OKBtn");
            HostRun.Frames(2);

            run.Tap("Expedition_00/Level_2");
            Assert.Null(GameObject.Find("UILevelInfo"));
            run.Tap("Expedition_00/Level_1");
            HostRun.Frames(2);
            Assert.Equal("The Frozen Pass", Label("UILevelInfo/LevelTitle"));
            run.Tap("ReadyBtn");
            HostRun.Frames(2);
            run.Tap("FightButton");
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.Stamina == 54);
            Assert.NotNull(GameObject.Find("UILoading"));
        }
    }
}
