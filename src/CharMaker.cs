using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the characters and objects of a scene: heroes, monsters, lobby and remote characters,
/// wings, treasures and exits.
/// </summary>
public static class CharMaker
{
    /// <summary>
    /// What a controller is built from: a hero, or an enemy entry, with its skill IDs.
    /// </summary>
    public class CharCreateData
    {
        public Hero Hero;
        public Game.EnemyInfo EnemyInfo;
        public int[] skillIDs;
    }

    public delegate NetworkRemoteCharacter PlayerCreated(IController iCtrl, string modelName, int poseID, int boss, int wingID, int active, EICtrlType eICtrlType, CampType camp);

    /// <summary>
    /// Raised for each player character built, so networked scenes can mirror it.
    /// </summary>
    public static event PlayerCreated onPlayerCreated;

    /// <summary>
    /// Monster IDs of minions the next room must pre-create; cleared once used.
    /// </summary>
    public static List<int> minionIDs;

    /// <summary>
    /// Where pooled objects wait out of sight.
    /// </summary>
    public static Vector3 vObjPopPositon = TELRIRELMainController.OutPosition;

    /// <summary>
    /// A hero of the HeroData table at rank, level and star 1, or false when the table has no such
    /// hero. An enemy's hero is the same; its camp is given when its character is built.
    /// </summary>
    public static bool CreateHero(int heroID, out Hero hero, bool isEnemy)
    {
        hero = CommonData.Instance.mHeroTable.HasKey(heroID) ? new Hero(heroID) : null;
        return hero != null;
    }

    /// <summary>
    /// What every fighting character carries beside its controller: its numbers, its skills and
    /// buffs, and its motions.
    /// </summary>
    static void AddFightComponents(GameObject go)
    {
        go.AddComponent<CharacterAttribute>();
        go.AddComponent<Influence>();
        go.AddComponent<CharAnimation>();
    }

    /// <summary>
    /// A fighting hero: the hero's model (Model/&lt;model name&gt;) carrying a PCController of the
    /// given type and camp, initialised from the hero with its four skills.
    /// </summary>
    public static GameObject CreateCharacter(Hero hero, EICtrlType eICtrlType, CampType camp, bool sync = true)
    {
        string modelName = hero.m_HeroData.m_sModelName;
        GameObject go = Object.Instantiate(Resources.Load("Model/" + modelName)) as GameObject;
        go.name = modelName;
        PCController pc = SetUpCharacter<PCController>(go, hero, eICtrlType, camp);
        if (sync && onPlayerCreated != null)
        {
            onPlayerCreated(pc, modelName, hero.m_HeroData.m_iPoseID, 0, 0, 1, eICtrlType, camp);
        }
        return go;
    }

    /// <summary>
    /// Sets up a hero's model as a fighting character: its fight components and a controller T of
    /// the given type and camp, initialised from the hero with its four skills.
    /// </summary>
    public static T SetUpCharacter<T>(GameObject go, Hero hero, EICtrlType eICtrlType, CampType camp) where T : CharController
    {
        AddFightComponents(go);
        T ctrl = go.AddComponent<T>();
        ctrl.eICtrlType = eICtrlType;
        ctrl.Camp = camp;
        CharCreateData data = new CharCreateData();
        data.Hero = hero;
        data.skillIDs = hero.m_HeroData.m_iSkillID;
        ctrl.Init(data);
        return ctrl;
    }

    /// <summary>
    /// A lobby figure of the hero: a root carrying LobbyCharacter, with the hero's model
    /// (Model/&lt;model name&gt;) in its pose under it.
    /// </summary>
    public static GameObject CreateLobbyCharacter(Hero hero, EICtrlType eICtrlType, LobbyCharacterType type)
    {
        string modelName = hero.m_HeroData.m_sModelName;
        GameObject go = new GameObject(modelName);
        LobbyCharacter character = go.AddComponent<LobbyCharacter>();
        character.eICtrlType = eICtrlType;
        character.lobbyType = type;
        character.modelName = modelName;
        character.Initialize(null);
        GameObject model = Object.Instantiate(Resources.Load("Model/" + modelName)) as GameObject;
        model.name = modelName;
        character.Initialize3DModel(model, hero.m_HeroData.m_iPoseID);
        return go;
    }

    /// <summary>
    /// The model (Model/&lt;model name&gt;, through the scene's loader where one is given) of a
    /// character another machine runs, with its wing (-1 for none); its networking mirror moves it.
    /// </summary>
    public static GameObject CreateRemoteCharacter(string modelName, int wingID, ResourcesLoader loader = null)
    {
        Object asset = loader != null ? loader.GetAsset("Model/" + modelName) : Resources.Load("Model/" + modelName);
        if (asset == null)
        {
            return null;
        }
        GameObject go = Object.Instantiate(asset) as GameObject;
        go.name = modelName;
        if (wingID > 0)
        {
            CreateWingFor(go, wingID);
        }
        return go;
    }

    /// <summary>
    /// Another player's hero as this client sees it: its model, which the mirror animates in the
    /// pose poseID; the wing is added by the caller. boss is 0 for every player.
    /// </summary>
    public static GameObject CreateRemotePlayerCharacter(string modelName, int poseID, int boss, ResourcesLoader loader)
    {
        return CreateRemoteCharacter(modelName, -1, loader);
    }

    /// <summary>
    /// The wing's model (Model/&lt;WingArtTable's ModelName&gt;) on the character's back, or null
    /// when the wing has no art row.
    /// </summary>
    public static GameObject CreateWingFor(GameObject character, int wingID)
    {
        string modelName = CommonData.Instance.mWingArtTable.GetValue<string>(wingID, "ModelName", string.Empty);
        if (character == null || string.IsNullOrEmpty(modelName))
        {
            return null;
        }
        GameObject wing = Object.Instantiate(Resources.Load("Model/" + modelName)) as GameObject;
        wing.name = modelName;
        wing.transform.parent = character.transform;
        wing.transform.localPosition = Vector3.zero;
        wing.transform.localRotation = Quaternion.identity;
        return wing;
    }

    /// <summary>
    /// The hero that the owner turns into by an exchange skill (type 400): a hero of the owner's
    /// kind and camp at the skill's level, which FightEffect keeps aside until the exchange.
    /// </summary>
    public static GameObject CreateExChangeCtrl(int heroID, int level, CharController owner)
    {
        return CreateCharacter(new Hero(heroID, 1, level, 0), owner.eICtrlType, owner.Camp, false);
    }

    public static NPCController PreCreateMonster(Game.MonsterInfo monsterInfo)
    {
        // The pool's source of this model: built once, waiting out of sight.
        GameObject go = Object.Instantiate(Resources.Load("Model/" + monsterInfo.m_ModelName)) as GameObject;
        go.name = monsterInfo.m_ModelName;
        AddFightComponents(go);
        NPCController npc = go.AddComponent<NPCController>();
        npc.modelName = monsterInfo.m_ModelName;
        npc.AddComponents();
        npc.GetRef();
        npc._Init();
        go.transform.position = vObjPopPositon;
        return npc;
    }

    public static NPCController CreateMonster(Game.EnemyInfo enemy, bool mainTarget, float attrRate)
    {
        NPCController npc = NewObjectPool<NPCController>.Instance.Get(enemy.m_MonsterInfo.m_ModelName);
        if (npc == null)
        {
            return null;
        }
        npc.Camp = enemy.m_Camp == CampType.PcCamp ? CampType.PcCamp : CampType.EnemyCamp;
        CharCreateData data = new CharCreateData();
        data.EnemyInfo = enemy;
        data.skillIDs = enemy.m_MonsterInfo.m_SkillIDs;
        npc.ResetData(data);
        // The level's force multiplies the monster's numbers; 0 leaves them as they are.
        if (attrRate > 0f)
        {
            CharacterAttribute attr = npc.CharAttr;
            float rate = attrRate;
            attr.MaxHP = Mathf.Max(1, (int)(attr.MaxHP * rate));
            attr.HP = attr.MaxHP;
            attr.AD = (int)(attr.AD * rate);
            attr.AP = (int)(attr.AP * rate);
            attr.m_oriIntAttr.SetValue(Game.CharIntAttr.AttrType.MaxHP, attr.MaxHP);
            attr.m_oriIntAttr.SetValue(Game.CharIntAttr.AttrType.AD, attr.AD);
            attr.m_oriIntAttr.SetValue(Game.CharIntAttr.AttrType.AP, attr.AP);
        }
        return npc;
    }

    /// <summary>
    /// The networked copy of a destructible object takes the monster's numbers, raised by the
    /// level's force as a monster's are, in the object's type.
    /// </summary>
    public static void SyncDObject(DObjectController dobject, float attrRate, int monsterID, int levelID, string dobjectType)
    {
        CharCreateData data = new CharCreateData();
        data.EnemyInfo = new Game.EnemyInfo(0, 0);
        data.EnemyInfo.m_MonsterID = monsterID;
        data.EnemyInfo.m_MonsterInfo = CommonData.Instance.GetMonsterInfo(monsterID);
        data.skillIDs = data.EnemyInfo.m_MonsterInfo.m_SkillIDs;
        dobject.monsterID = monsterID;
        dobject.Init(data, dobjectType);
        if (attrRate > 0f && dobject.CharAttr != null)
        {
            CharacterAttribute attr = dobject.CharAttr;
            attr.MaxHP = Mathf.Max(1, (int)(attr.MaxHP * attrRate));
            attr.HP = attr.MaxHP;
        }
    }

    /// <summary>
    /// The holder drops treasure: it carries a treasure manager, which waits until it is given its
    /// drops (TreasureManager.Init) and is enabled.
    /// </summary>
    public static TreasureManager InitTreasure(GameObject holder)
    {
        TreasureManager manager = holder.GetComponent<TreasureManager>();
        if (manager == null)
        {
            manager = holder.AddComponent<TreasureManager>();
        }
        manager.enabled = false;
        return manager;
    }

    /// <summary>
    /// The exit's door moves as a character does, by its pose's motions.
    /// </summary>
    public static void InitExit(DungeonRoomExit exit)
    {
        exit.InitExitAnimation(exit.poseID);
    }
}
