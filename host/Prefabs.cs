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
        { "UILocal/Prefabs/LobbyUILoading01", typeof(UIPanel) },
        { "UILocal/Prefabs/LobbyUILoading02", typeof(UIPanel) },
        { "UILocal/Prefabs/LobbyUILoading03", typeof(UIPanel) },
    };

    // Children that the loading code finds by name (transform.Find), with the component it asks of them.
    private static readonly Dictionary<string, (string, Type)[]> s_children = new Dictionary<string, (string, Type)[]>
    {
        { "UILocal/Prefabs/UILoading", new[] { ("Label", typeof(UILabel)) } },
        { "UILocal/Prefabs/UIAlertMessage", new[] { ("Label", typeof(UILabel)), ("Sprite", typeof(UISprite)), ("DialogMask", typeof(UISprite)) } },
        { "UILocal/Prefabs/PVP/UIPVPLog", new[] { ("wrap/Slot0", typeof(PVPLogSlot)), ("wrap/Slot1", typeof(PVPLogSlot)) } },
        { "UILocal/Prefabs/PVP/UIPVP", new[] { ("Center/Top/Team", typeof(UIGrid)), ("Cost/Costlb", typeof(UILabel)), ("ResetBtn", typeof(BoxCollider)) } },
        { "UILocal/Prefabs/LobbyUILoading01", new[] { ("Tip", typeof(UILabel)) } },
        { "UILocal/Prefabs/LobbyUILoading02", new[] { ("Tip", typeof(UILabel)) } },
        { "UILocal/Prefabs/LobbyUILoading03", new[] { ("Tip", typeof(UILabel)) } },
    };

    // Components held in another's inspector field whose own inspector fields the prefab fills as well.
    private static readonly HashSet<Type> s_nested = new HashSet<Type> { typeof(HeadIcon), typeof(UIInfiniteScrollBar), typeof(UIBlock_Ranking) };

    // Inspector-set lists of components ("Class.field"), with the number of children the prefab holds for them.
    private static readonly Dictionary<string, int> s_lists = new Dictionary<string, int>
    {
        { "UIPVP.OpponentList", 3 },
        { "PVPOpponent.IconList", 3 },
        { "PVPOpponentInfo.TeamIcons", 3 },
        { "UIRanking.OutButton", 8 },
        { "UIRanking.InButton", 10 },
        { "UIRanking.Blocks", 4 },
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
        GameObject go = Build(null, name);
        (string, Type)[] children;
        if (s_children.TryGetValue(path, out children))
        {
            foreach ((string child, Type type) in children)
            {
                // A path's parts are nested children, the last carrying the component.
                GameObject parent = go;
                string[] parts = child.Split('/');
                for (int i = 0; i < parts.Length - 1; i++)
                {
                    Transform t = parent.transform.Find(parts[i]);
                    parent = t != null ? t.gameObject : Build(parent, parts[i]);
                }
                Build(parent, parts[parts.Length - 1], type);
            }
        }
        if (component != null)
        {
            Fill(go, go.AddComponent(component));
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
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && FindDeep(go.transform, f.Name) != null)
                    {
                        // A child built above under the field's name (s_children) is the one the field holds.
                        GameObject child = FindDeep(go.transform, f.Name).gameObject;
                        f.SetValue(c, child.GetComponent(f.FieldType) ?? child.AddComponent(f.FieldType));
                    }
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                    {
                        // Some components' own inspector fields are filled too (s_nested).
                        f.SetValue(c, s_nested.Contains(f.FieldType) ? Build(go, f.Name, f.FieldType).GetComponent(f.FieldType) : Build(go, f.Name).AddComponent(f.FieldType));
                    }
                }
                int count;
                if (IsInspectorSet(f) && s_lists.TryGetValue(t.Name + "." + f.Name, out count) && f.GetValue(c) is System.Collections.IList list && list.Count == 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        list.Add(Build(go, f.Name + i, f.FieldType.GetGenericArguments()[0]).GetComponent(f.FieldType.GetGenericArguments()[0]));
                    }
                }
            }
        }
    }

    private static Transform FindDeep(Transform t, string name)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            Transform found = t.GetChild(i).name == name ? t.GetChild(i) : FindDeep(t.GetChild(i), name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private static bool IsInspectorSet(FieldInfo f)
    {
        return !f.IsInitOnly && !f.IsDefined(typeof(HideInInspector), false) && !f.IsDefined(typeof(NonSerializedAttribute), false)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
    }
}
