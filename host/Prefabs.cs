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
    };

    // Children that the loading code finds by name (transform.Find), with the component it asks of them.
    private static readonly Dictionary<string, (string, Type)[]> s_children = new Dictionary<string, (string, Type)[]>
    {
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
        typeof(UIHeroDataFetter), typeof(UIHeroApproach), typeof(UILevel), typeof(ItemSlot), typeof(HeadIcon),
        typeof(UIGuildTalkSlot),
    };

    // Windows that no button of src opens: a button named as the window's class on the prefab of the window it
    // belongs with, calling what opens it (the chat opens through TalkManager.GetTalk, which fetches the lines first).
    private static readonly Dictionary<string, (string, Action<GameObject>)[]> s_openers = new Dictionary<string, (string, Action<GameObject>)[]>
    {
        { "UILocal/Prefabs/Guild/UIGuild", new (string, Action<GameObject>)[] { ("UIGuildTalk", button => Singleton<MainPlayer>.Instance.TalkInformation.GetTalk(button, true, false)) } },
    };

    // Prefabs whose root carries a second component that the loading code asks of it.
    private static readonly Dictionary<string, Type> s_second = new Dictionary<string, Type>
    {
        { "UILocal/Prefabs/Shop/UIBlock_Shop", typeof(UIButton) },
        { "UILocal/Prefabs/Battle/UIBattleGuildSlot", typeof(UIGuildInstanceList) },
    };

    // Inspector-set GameObject fields whose object carries a component the code asks of it, by window and field.
    private static readonly Dictionary<(Type, string), Type> s_fieldComponents = new Dictionary<(Type, string), Type>
    {
        { (typeof(UIGuildFree), "_guild4"), typeof(UIGuildList) },
        { (typeof(UIGuildFree), "_search_Result"), typeof(UIGuildList) },
        { (typeof(UIGuildFree), "_scrollview"), typeof(UIPanel) },
        { (typeof(UIGuild), "_respect_Use"), typeof(UIPanel) },
        { (typeof(UIGuild), "_respect_Gain"), typeof(UIPanel) },
        { (typeof(UIGuildManager), "_manager_Manager_UI"), typeof(UIPanel) },
        { (typeof(UIGuildJoin), "_nopeople_UI"), typeof(UIPanel) },
        { (typeof(UIGuildIconList), "_buy_UI"), typeof(UIPanel) },
        { (typeof(UIGuildRankIcon), "_buy_UI"), typeof(UIPanel) },
    };

    // Wrap contents holding cells on the prefab, by window and field: the vertical scroll view field they lie
    // in, the cells' component, their number, and how many parts of a cell carry it (none: the cell does).
    private static readonly Dictionary<(Type, string), (string, Type, int, int)> s_cells = new Dictionary<(Type, string), (string, Type, int, int)>
    {
        { (typeof(UIGuild), "_grid"), ("_scrollView", typeof(UIGuildMember), 3, 0) },
        { (typeof(UIGuildManager), "_manager_grid"), ("_manager_scrollview", typeof(UIGuildMangerList), 3, 0) },
        { (typeof(UIGuildJoin), "_grid"), ("_scrollView", typeof(UIGuildJoinMember), 3, 0) },
        { (typeof(UIGuildIconList), "_grid"), ("_scrollview", typeof(UIGuildIcon), 2, 5) },
        { (typeof(UIGuildRankIcon), "_wrapcontent"), ("_scrollview", typeof(UIGuildRankIconChip), 3, 0) },
        { (typeof(UIGuildBattleMarket), "_beg_Grid"), ("_begView", typeof(UIGuildBeggingList), 3, 0) },
        { (typeof(UIGuildBegging), "_wrapcontent"), ("_scorllview", typeof(UIGuildChipSlot), 2, 4) },
        { (typeof(UIGuildTalk), "_grid"), ("_scrollview", typeof(TalkPrefab), 3, 0) },
    };

    // Labels that are an input field's label on the prefab (typing shows there), by window and label field, with
    // the field holding that input, or null where the code reads the label alone.
    private static readonly Dictionary<(Type, string), string> s_inputLabels = new Dictionary<(Type, string), string>
    {
        { (typeof(UIGuildFree), "_create_Input"), "_create_Input_Value" },
        { (typeof(UIGuildFree), "_search_Input"), null },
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
        if (path.StartsWith("Texture/"))
        {
            // Missing art: a blank texture named as its file, or none where the path names no file.
            return name == string.Empty ? null : new Texture2D(1, 1) { name = name };
        }
        Type component;
        if (!s_windows.TryGetValue(path, out component) && !s_components.TryGetValue(path, out component))
        {
            component = s_game.GetType(name);
            if (component != null && (!typeof(Component).IsAssignableFrom(component) || component.IsAbstract))
            {
                component = null;
            }
        }
        Type second;
        s_second.TryGetValue(path, out second);
        GameObject go = Build(null, name, component, second);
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
        (string, Action<GameObject>)[] openers;
        if (s_openers.TryGetValue(path, out openers))
        {
            foreach ((string opener, Action<GameObject> open) in openers)
            {
                GameObject button = Build(go, opener, typeof(UISprite), typeof(BoxCollider), typeof(UIButton));
                button.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => open(button)));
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

    private static void Fill(GameObject go, Component c)
    {
        for (Type t = c.GetType(); t != null && t.Assembly == s_game; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type component;
                if (IsInspectorSet(f) && f.GetValue(c) == null && !s_inputLabels.ContainsValue(f.Name))
                {
                    (string, Type, int, int) cells;
                    if (s_cells.TryGetValue((t, f.Name), out cells))
                    {
                        UIScrollView view = (UIScrollView)t.GetField(cells.Item1).GetValue(c);
                        if (view == null)
                        {
                            view = Build(go, cells.Item1).AddComponent<UIScrollView>();
                            t.GetField(cells.Item1).SetValue(c, view);
                        }
                        view.movement = UIScrollView.Movement.Vertical;
                        GameObject grid = Build(view.gameObject, f.Name);
                        for (int i = 0; i < cells.Item3; i++)
                        {
                            GameObject cell = Build(grid, i.ToString(), cells.Item4 == 0 ? cells.Item2 : null);
                            for (int j = 0; j < cells.Item4; j++)
                            {
                                Build(cell, j.ToString(), cells.Item2);
                            }
                        }
                        f.SetValue(c, grid.AddComponent(f.FieldType));
                    }
                    else if (f.FieldType == typeof(GameObject) && s_fieldComponents.TryGetValue((t, f.Name), out component))
                    {
                        f.SetValue(c, Build(go, f.Name, component));
                    }
                    else if (f.FieldType == typeof(GameObject))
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
                    else if (f.FieldType == typeof(UIButton))
                    {
                        // An NGUI button is a sprite with a collider.
                        f.SetValue(c, Build(go, f.Name, typeof(UISprite), typeof(BoxCollider)).AddComponent(f.FieldType));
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
            foreach (KeyValuePair<(Type, string), string> input in s_inputLabels)
            {
                if (input.Key.Item1 == t)
                {
                    UILabel label = (UILabel)t.GetField(input.Key.Item2).GetValue(c);
                    UIInput field = label.gameObject.AddComponent<UIInput>();
                    field.label = label;
                    if (input.Value != null)
                    {
                        t.GetField(input.Value).SetValue(c, field);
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
