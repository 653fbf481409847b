// The prefabs: Unity loads them from the project's assets, which are not here. Each is a blank GameObject
// built when the code first loads its path, carrying the component the loading code asks for.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Prefabs
{
    // Any class of the game names its assembly.
    private static readonly Assembly s_game = typeof(AreaInfo).Assembly;

    // Window prefabs by the path their GetPath() gives.
    private static readonly Dictionary<string, Type> s_windows = new Dictionary<string, Type>();

    // Prefabs not named after the component that the loading code asks of them.
    private static readonly Dictionary<string, Type> s_components = new Dictionary<string, Type>
    {
        { "Font/NormalFont", typeof(UIFont) },
        { "UILocal/Prefabs/fight_start_en", typeof(Animation) },
        { "UILocal/Prefabs/HUD_Bottom", typeof(HUDMissionInfo) },
        { "UILocal/Prefabs/FinalDialog", typeof(HUDRecheckQuitGame) },
        { "UILocal/Prefabs/UILoading", typeof(UILoadingBox) },
        { "Table/BscJsonContainer", typeof(TextAssetCollector) },
        { "UILocal/Common/HeroIcon", typeof(UIHeroIcon) },
        { "UILocal/Prefabs/HUD_EasyJoystick", typeof(EasyJoystickAdapter) },
        { "UILocal/Prefabs/HUD_GamePadButton", typeof(HUDGamepadButton) },
        { "UILocal/Prefabs/HUD_PlayerStats", typeof(HUDCharacterState) },
        { "UILocal/Prefabs/HUD_EnemyPlayerStats", typeof(HUDCharacterState) },
        { "UILocal/Prefabs/HUD_LevelInfo", typeof(HUDLevelInfo) },
        { "UILocal/Prefabs/HUD_Rewards", typeof(HUDPlayerRewards) },
        { "UILocal/Prefabs/HUD_LevelOption", typeof(HUDLevelOption) },
        { "UILocal/Prefabs/HUD_ComboTip", typeof(HUDCombo) },
        { "PvpSyncObj", typeof(NetworkRemoteCharacter) },
        { "UILocal/Prefabs/Battle/Stage_1001", typeof(UIBattleStageInfo) },
    };

    // Prefabs whose children the inspector sets up further.
    private static readonly Dictionary<string, Action<GameObject>> s_setup = new Dictionary<string, Action<GameObject>>
    {
        { "UILocal/Prefabs/Battle/Stage_1001", StagePrefabs.StageMap },
        { "UILocal/Prefabs/Battle/UIBattle", StagePrefabs.StarReward },
        { "UILocal/Prefabs/Battle/UILevelInfo", StagePrefabs.LevelInfo },
        { "UILocal/Prefabs/Mail/UIMailBox", StagePrefabs.MailBox },
        { "UILocal/Prefabs/Mail/UIMail", StagePrefabs.Mail },
        { "UILocal/Prefabs/UIQuest", StagePrefabs.Quest },
    };

    // Children that the loading code finds by name (transform.Find), with the component it asks of them.
    private static readonly Dictionary<string, (string, Type)[]> s_children = new Dictionary<string, (string, Type)[]>
    {
        { "UILocal/Prefabs/UIQuestData", new[] { ("RewardItemAmount", typeof(UILabel)) } },
        { "UILocal/Prefabs/UILoading", new[] { ("Label", typeof(UILabel)) } },
        { "UILocal/Prefabs/UIAlertMessage", new[] { ("Label", typeof(UILabel)), ("Sprite", typeof(UISprite)), ("DialogMask", typeof(UISprite)) } },
        { "UILocal/Prefabs/PlayerInfoSetting", new[] { ("BindBtn/Label", typeof(UILabel)) } },
        { "UILocal/Prefabs/SelectIcon", new[] { ("scrollviewpanel", typeof(UIScrollView)), ("WrapContent/Row0", typeof(IconGridCtrl)),
            ("WrapContent/Row0/Icon1", typeof(HeadIcon)), ("WrapContent/Row0/Icon2", typeof(HeadIcon)), ("WrapContent/Row0/Icon3", typeof(HeadIcon)), ("WrapContent/Row0/Icon4", typeof(HeadIcon)) } },
        { "UILocal/Prefabs/UIHeroView", new[] { ("m_Scroll", typeof(UIPanel)), ("m_Classification0", typeof(UIButton)),
            ("m_Classification1", typeof(UIButton)), ("m_Classification2", typeof(UIButton)), ("m_Classification3", typeof(UIButton)),
            ("m_Classification4", typeof(UIButton)), ("m_Wrap/Cell0", typeof(UIButton)), ("m_Wrap/Cell0/Card", typeof(UIHeroCard)),
            ("m_Wrap/Cell0/Card", typeof(UIPanel)), ("m_Wrap/Cell1", typeof(UIButton)), ("m_Wrap/Cell1/Card", typeof(UIHeroCard)),
            ("m_Wrap/Cell1/Card", typeof(UIPanel)), ("m_Wrap/Cell2", typeof(UIButton)), ("m_Wrap/Cell2/Card", typeof(UIHeroCard)),
            ("m_Wrap/Cell2/Card", typeof(UIPanel)) } },
        { "UILocal/Prefabs/BackPack/UIBlock_Level", new[] { ("Stage/LevelBtn", typeof(BoxCollider)) } },
        { "UILocal/Prefabs/UIHeroIntro", new[] { ("SkillTips0/Sprite", typeof(UISprite)), ("SkillTips1/Sprite", typeof(UISprite)),
            ("SkillTips2/Sprite", typeof(UISprite)), ("SkillTips3/Sprite", typeof(UISprite)) } },
    };

    // Inspector-set arrays and lists ("Class.field") with the number of elements the prefab holds (others are empty).
    private static readonly Dictionary<string, int> s_arrays = new Dictionary<string, int>
    {
        { "BuyStaminaDialog.StaminaItems", 1 },
        { "UIHeroView.m_Classification", 5 },
        { "UIShopOnBuyItem.ItemAttr", 12 },
        { "UIHeroIntro.AttrStars", 4 }, { "UIHeroIntro.SkillButtons", 4 }, { "UIHeroIntro.SkillIcons", 4 }, { "UIHeroIntro.SkillTips", 4 },
    };

    // Panels of a window whose own inspector-set fields are filled as the window's are.
    private static readonly HashSet<Type> s_panels = new HashSet<Type>
    {
        typeof(UIHeroTeamPower), typeof(UIInfiniteScrollBar), typeof(UIHeroDataCard), typeof(UIHeroDataDetail), typeof(UIHeroDataGem),
        typeof(UIHeroDataFetter), typeof(UIHeroApproach), typeof(UILevel), typeof(ItemSlot),
    };

    // Prefabs whose root carries a second component that the loading code asks of it.
    private static readonly Dictionary<string, Type> s_second = new Dictionary<string, Type>
    {
        { "UILocal/Prefabs/Shop/UIBlock_Shop", typeof(UIButton) },
        { "UILocal/Prefabs/Battle/UILoading", typeof(UIPanel) },
        { "UILocal/Prefabs/UIQuestData", typeof(UISprite) },
    };

    // Registers every concrete subclass of windowBase in the game under the path getPath gives for it. Where
    // several give one path, the one named like the path's last part has it, else the first.
    public static void AddWindows(Type windowBase, Func<Type, string> getPath)
    {
        foreach (Type type in s_game.GetTypes())
        {
            if (windowBase.IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters)
            {
                string path = getPath(type);
                if (!s_windows.ContainsKey(path) || path.EndsWith("/" + type.Name))
                {
                    s_windows[path] = type;
                }
            }
        }
    }

    // Engine.PrefabResolver: a window's prefab, or a blank GameObject carrying the component the path names
    // (its last part, as "UILocal/Prefabs/ItemSlot" carries ItemSlot) or the table above gives. Tables and
    // dungeon data are text files under src/Resources, never prefabs (but for the table's container of
    // BSC texts, whose list is blank here).
    public static UnityEngine.Object Resolve(string path)
    {
        if ((path.StartsWith("Table/") || path.StartsWith("ScenePageData/")) && !s_components.ContainsKey(path))
        {
            return null;
        }
        string name = path.Substring(path.LastIndexOf('/') + 1);
        Type component;
        if (!s_windows.TryGetValue(path, out component) && !s_components.TryGetValue(path, out component))
        {
            component = name.Length > 0 ? s_game.GetType(name) : null;
            if (component != null && (!typeof(Component).IsAssignableFrom(component) || component.IsAbstract))
            {
                component = null;
            }
        }
        Type second;
        s_second.TryGetValue(path, out second);
        GameObject go = Build(null, name, component, second);
        Action<GameObject> setup;
        if (s_setup.TryGetValue(path, out setup))
        {
            setup(go);
        }
        (string, Type)[] children;
        if (s_children.TryGetValue(path, out children))
        {
            foreach ((string child, Type type) in children)
            {
                // A child of a child is named by its path; a child that is there gets the component (added if
                // missing) with its own inspector-set fields.
                Transform there = go.transform.Find(child);
                int slash = child.LastIndexOf('/');
                if (there != null)
                {
                    Fill(there.gameObject, there.GetComponent(type) ?? there.gameObject.AddComponent(type));
                }
                else
                {
                    Build(slash < 0 ? go : go.transform.Find(child.Substring(0, slash)).gameObject, child.Substring(slash + 1), type);
                }
            }
        }
        return go;
    }

    // A GameObject carrying the components, whose inspector-set fields of a GameObject or Component type
    // hold blank child objects of that type, named after the field.
    public static GameObject Build(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        foreach (Type component in components)
        {
            if (component != null)
            {
                Fill(go, go.AddComponent(component));
            }
        }
        return go;
    }

    public static void Fill(GameObject go, Component c)
    {
        for (Type t = c.GetType(); t != null && t.Assembly == s_game; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (IsInspectorSet(f) && f.GetValue(c) == null)
                {
                    if (f.FieldType == typeof(GameObject))
                    {
                        f.SetValue(c, Build(go, f.Name));
                    }
                    else if (f.FieldType == typeof(Transform))
                    {
                        f.SetValue(c, Build(go, f.Name).transform);
                    }
                    else if (f.FieldType.IsGenericType && s_arrays.TryGetValue(t.Name + "." + f.Name, out int listCount))
                    {
                        // An inspector-set list of components, as many as the table gives.
                        System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(f.FieldType);
                        for (int i = 0; i < listCount; i++)
                        {
                            list.Add(Build(go, f.Name + i, f.FieldType.GetGenericArguments()[0]).GetComponent(f.FieldType.GetGenericArguments()[0]));
                        }
                        f.SetValue(c, list);
                    }
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                    {
                        // A panel of the table below is filled in turn; its field pointing back at an
                        // object above it stays empty.
                        if (s_panels.Contains(c.GetType()) && IsAbove(go, f.FieldType))
                        {
                            continue;
                        }
                        GameObject child = Build(go, f.Name);
                        Component part = child.AddComponent(f.FieldType);
                        f.SetValue(c, part);
                        if (s_panels.Contains(f.FieldType))
                        {
                            Fill(child, part);
                        }
                    }
                    else if (f.FieldType.IsArray && (f.FieldType.GetElementType() == typeof(GameObject)
                        || (typeof(Component).IsAssignableFrom(f.FieldType.GetElementType()) && !f.FieldType.GetElementType().IsAbstract)))
                    {
                        // An inspector-set array: as many blank children as the table gives (else none), named
                        // after the field and their index.
                        Type element = f.FieldType.GetElementType();
                        s_arrays.TryGetValue(t.Name + "." + f.Name, out int count);
                        Array array = Array.CreateInstance(element, count);
                        for (int i = 0; i < count; i++)
                        {
                            GameObject child = Build(go, f.Name + i, element == typeof(GameObject) ? null : element);
                            array.SetValue(element == typeof(GameObject) ? (object)child : child.GetComponent(element), i);
                        }
                        f.SetValue(c, array);
                    }
                }
            }
        }
    }

    private static bool IsAbove(GameObject go, Type type)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            if (t.GetComponent(type) != null)
            {
                return true;
            }
        }
        return false;
    }

    private static bool IsInspectorSet(FieldInfo f)
    {
        return !f.IsInitOnly && !f.IsDefined(typeof(HideInInspector), false) && !f.IsDefined(typeof(NonSerializedAttribute), false)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
    }
}
