using UnityEngine;
using Xunit;

// The rules that skills and buffs rest on, and what CharMaker puts on a character.
[Collection("Engine")]
public class SkillTests
{
    // An effect of the given kind at the values of an existing level row (Value 100, one second).
    static FightEffect Effect(int skillType, int attr1, int stackLimit)
    {
        EffectTable row = new EffectTable(0) { SkillType = skillType, Attr1 = attr1, StackLimit = stackLimit, ValueID = 1010101 };
        FightEffect effect = new FightEffect(ref row);
        effect.Init(1, 0);
        return effect;
    }

    static Influence Hero(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<CharacterAttribute>();
        go.AddComponent<CharAnimation>();
        go.AddComponent<PCController>();
        return go.AddComponent<Influence>();
    }

    [Fact]
    public void A_buff_stacks_up_to_its_limit_passes_on_at_an_exchange_and_goes_whole_when_its_time_runs_out()
    {
        // The tables as the program loads them.
        HostRun.InLobby().Dispose();
        Influence influence = Hero("hero");
        CharacterAttribute attr = influence.GetComponent<CharacterAttribute>();
        FightEffect speed = Effect(103, 1, 2);

        // Each stack adds Value percent of attack speed; the third stays at the limit.
        influence.PassiveAddBuff(speed);
        Assert.Equal(1f, attr.m_bonusFloatAttr.GetValue(Game.CharFloatAttr.AttrType.AtkSpeed), 3);
        influence.AddBuff(null, speed);
        influence.AddBuff(null, speed);
        Assert.Single(influence.m_Buffs);
        Assert.Equal(2, influence.m_Buffs[0].CurStack);
        Assert.Equal(2f, attr.m_bonusFloatAttr.GetValue(Game.CharFloatAttr.AttrType.AtkSpeed), 3);
        Assert.True(influence.CheckBuff(speed.EffectID));

        // An exchange hands it on as it stands, to the hero coming in.
        Influence next = Hero("next");
        influence.TransferBuff2B(next);
        Assert.Empty(influence.m_Buffs);
        Assert.Equal(0f, attr.m_bonusFloatAttr.GetValue(Game.CharFloatAttr.AttrType.AtkSpeed), 3);
        Assert.Equal(2f, next.GetComponent<CharacterAttribute>().m_bonusFloatAttr.GetValue(Game.CharFloatAttr.AttrType.AtkSpeed), 3);

        // After its second the buff is undone and dropped.
        for (int i = 0; i < 40; i++)
        {
            Engine.Tick(1f / 30);
            next.UpdateInfluences();
        }
        Assert.Empty(next.m_Buffs);
        Assert.Equal(0f, next.GetComponent<CharacterAttribute>().m_bonusFloatAttr.GetValue(Game.CharFloatAttr.AttrType.AtkSpeed), 3);

        // A debuff goes with the debuffs and binds as its flag says, still when it stacks; a
        // special buff waits for its skill; an attack's effect is no buff.
        FightEffect freeze = Effect(200, (int)Game.BuffFlag.FREEZE, 2);
        influence.AddBuff(null, freeze);
        Assert.True(influence.GetDebuffLimit(Game.DeBuff.ELimitType.Move));
        influence.AddBuff(null, freeze);
        Assert.True(influence.GetDebuffLimit(Game.DeBuff.ELimitType.Move));
        influence.PassiveAddBuff(Effect(300, (int)Game.BuffFlag.SUMMON, 1));
        influence.PassiveAddBuff(Effect(1, 0, 1));
        Assert.Empty(influence.m_Buffs);
        Engine.Reset();
    }

    [Fact]
    public void A_heros_wing_goes_on_the_lobby_characters_model()
    {
        using (HostRun run = HostRun.InLobby())
        {
            LobbyMain.Instance.ReplaceMainCharacterWing(1);
            Assert.Equal("Wing_1", LobbyMain.Instance.MainCharacterWing.name);
            Assert.Same(LobbyMain.Instance.MainCharacter.CharacterModel.transform, LobbyMain.Instance.MainCharacterWing.transform.parent);
        }
    }
}
