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
        { "UILocal/Prefabs/UIHeroView", HeroViewChildren() },
        { "UILocal/Prefabs/BackPack/UIBlock_Level", new[] { ("Stage/LevelBtn", typeof(BoxCollider)) } },
        { "UILocal/Prefabs/UIHeroData", new[] { ("", typeof(Animation)), ("GemUI/LoadEquipments0/Equipment", typeof(UIEquipment)),
            ("GemUI/LoadEquipments1/Equipment", typeof(UIEquipment)), ("GemUI/LoadEquipments2/Equipment", typeof(UIEquipment)),
            ("GemUI/LoadEquipments3/Equipment", typeof(UIEquipment)), ("GemUI/LoadEquipments4/Equipment", typeof(UIEquipment)),
            ("GemUI/LoadEquipments5/Equipment", typeof(UIEquipment)), ("GemUI/RankUpButton", typeof(TweenScale)) } },
        { "UILocal/Prefabs/UIHeroEquip", HeroEquipChildren() },
        { "UILocal/Prefabs/UIHeroIntro", new[] { ("SkillTips0/Sprite", typeof(UISprite)), ("SkillTips1/Sprite", typeof(UISprite)),
            ("SkillTips2/Sprite", typeof(UISprite)), ("SkillTips3/Sprite", typeof(UISprite)) } },
    };

    // The hero list's classification buttons and cells: each cell a button holding a hero card with its
    // icon and six equipment slots (Icon, BK, Plus).
    private static (string, Type)[] HeroViewChildren()
    {
        List<(string, Type)> children = new List<(string, Type)> { ("m_Scroll", typeof(UIPanel)) };
        for (int i = 0; i < 5; i++)
        {
            children.Add(("m_Classification" + i, typeof(UIButton)));
        }
        for (int i = 0; i < 6; i++)
        {
            string card = "m_Wrap/Cell" + i + "/Card";
            children.AddRange(new[] { ("m_Wrap/Cell" + i, typeof(UIButton)), (card, typeof(UIHeroCard)), (card, typeof(UIPanel)) });
            for (int j = 0; j < 6; j++)
            {
                foreach (string part in new[] { "Icon", "BK", "Plus" })
                {
                    children.Add((card + "/m_Equipments" + j + "/" + part, typeof(UISprite)));
                }
            }
        }
        return children.ToArray();
    }

    // The equip window: its panels slide (TweenPosition), the item's slot, and the icons of the combine path
    // and the material cell (Icon, Frame, IsChip, Amount) that it copies.
    private static (string, Type)[] HeroEquipChildren()
    {
        List<(string, Type)> children = new List<(string, Type)> { ("MainPanel", typeof(TweenPosition)), ("SubPanel", typeof(TweenPosition)),
("m_MainButton", typeof(UIButtonScale)), ("ItemMaterial", typeof(UIButton)),
            ("ItemMaterial", typeof(UIButtonSoundPlayer)) };
        foreach (string cell in new[] { "ItemMaterial", "SubItemIcons0", "SubItemIcons1", "SubItemIcons2", "SubItemIcons3" })
        {
            if (cell != "ItemMaterial")
            {
                children.Add((cell, typeof(UIButton)));
            }
            children.AddRange(new[] { (cell + "/Icon", typeof(UITexture)), (cell + "/Frame", typeof(UISprite)), (cell + "/IsChip", typeof(UISprite)),
                (cell + "/Amount", typeof(UILabel)) });
        }
        return children.ToArray();
    }

    // Inspector-set arrays ("Class.field") with the number of elements the prefab holds.
    private static readonly Dictionary<string, int> s_arrays = new Dictionary<string, int>
    {
        { "UIHeroView.m_Classification", 5 }, { "UIHero.m_Equipments", 6 },
        { "UIHeroDataGem.LoadEquipments", 6 }, { "UIHeroDataGem.EquipRankUpSFXParent", 6 }, { "UIHeroDataGem.EquipBackgroundCircle", 6 },
        { "UIHeroEquip.SubItemIcons", 4 }, { "UIHeroEquip.SubArrow", 3 }, { "UIHeroIntro.AttrStars", 4 }, { "UIHeroIntro.SkillButtons", 4 }, { "UIHeroIntro.SkillIcons", 4 }, { "UIHeroIntro.SkillTips", 4 },
    };

    // Panels of a window whose own inspector-set fields are filled as the window's are.
    private static readonly HashSet<Type> s_panels = new HashSet<Type>
    {
        typeof(UIHeroTeamPower), typeof(UIInfiniteScrollBar), typeof(UIHeroDataCard), typeof(UIHeroDataDetail), typeof(UIHeroDataGem),
        typeof(UIHeroDataFetter), typeof(UIHeroApproach), typeof(UILevel),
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
            component = s_game.GetType(name);
            if (component != null && (!typeof(Component).IsAssignableFrom(component) || component.IsAbstract))
            {
                component = null;
            }
        }
        GameObject go = Build(null, name, component);
        (string, Type)[] children;
        if (s_children.TryGetValue(path, out children))
        {
            foreach ((string child, Type type) in children)
            {
                // A child path ("m_Wrap/Cell0") goes under the object its first parts name; a child
                // that is there already takes the component.
                int slash = child.LastIndexOf('/');
                Transform parent = slash < 0 ? go.transform : go.transform.Find(child.Substring(0, slash));
                Transform there = child.Length == 0 ? go.transform : go.transform.Find(child);
                if (there != null)
                {
                    Fill(there.gameObject, there.gameObject.AddComponent(type));
                }
                else
                {
                    Build(parent.gameObject, child.Substring(slash + 1), type);
                }
            }
        }
        string[] clips;
        if (s_clips.TryGetValue(path, out clips))
        {
            foreach (string clip in clips)
            {
                go.GetComponent<Animation>().AddClip(new AnimationClip(), clip);
            }
        }
        return go;
    }

    // The clips a prefab's Animation plays by name (blank: they end at once).
    private static readonly Dictionary<string, string[]> s_clips = new Dictionary<string, string[]>
    {
        { "UILocal/Prefabs/UIHeroData", new[] { "UI_hero_rankup" } },
    };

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
                        string load;
                        if (part is UILoadCommon && s_loads.TryGetValue(t.Name + "." + f.Name, out load))
                        {
                            ((UILoadCommon)part).m_sPath = load;
                        }
                        if (s_panels.Contains(f.FieldType))
                        {
                            Fill(child, part);
                        }
                    }
                    else if (f.FieldType.IsArray && s_arrays.TryGetValue(t.Name + "." + f.Name, out int count))
                    {
                        // An inspector-set array: as many blank children as the table gives, named after
                        // the field and their index.
                        Type element = f.FieldType.GetElementType();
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

    // The shared prefab each UILoadCommon field ("Class.field") places under itself.
    private static readonly Dictionary<string, string> s_loads = new Dictionary<string, string>
    {
        { "UIHero.m_uiLoadIcon", "UILocal/Common/HeroIcon" }, { "UIHeroEquip.m_ItemLoader", "UILocal/Prefabs/ItemSlot" },
        { "UIHeroStarUp.OldHeroLoad", "UILocal/Common/HeroIcon" }, { "UIHeroStarUp.NewHeroLoad", "UILocal/Common/HeroIcon" },
    };

    // Fields hidden in the inspector whose value the prefab still holds.
    private static readonly HashSet<string> s_hidden = new HashSet<string> { "UIHeroDataGem.RankUpButton" };

    private static bool IsInspectorSet(FieldInfo f)
    {
        return !f.IsInitOnly && (!f.IsDefined(typeof(HideInInspector), false) || s_hidden.Contains(f.DeclaringType.Name + "." + f.Name)) && !f.IsDefined(typeof(NonSerializedAttribute), false)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
    }
}
