using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The debug command line behind CommandLineUI. A line is split into words at spaces; the built-in
/// "call [-w] Type.member[.member...]" reads a value by reflection (a member ending in "()" is
/// called with no arguments), "timescale N" sets the game speed, and "?" lists the commands. Any
/// other line goes to commandHandler, whose handlers return true when they took it. What the
/// commands print and every engine log message gather in log.
/// </summary>
public static class CommandLine
{
    private const BindingFlags MemberFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;

    private static readonly string[] s_builtIns = { "call", "timescale", "?" };

    /// <summary>
    /// Keywords named in Help, offered by AutoCompleteCommand beside the built-in ones.
    /// </summary>
    private static readonly List<string> s_helpKeywords = new List<string>();

    public static string log = string.Empty;

    /// <summary>
    /// Gets the words of a line no built-in command took; returns true when it took the line.
    /// </summary>
    public static Func<string[], bool> commandHandler;

    /// <summary>
    /// Gets the expression and the value line of each "call -w" that succeeds, instead of the log.
    /// </summary>
    public static Action<string, string> watchHandler;

    /// <summary>
    /// Engine log messages are written to log from now on.
    /// </summary>
    public static void Initialize()
    {
        Application.RegisterLogCallback(OnLog);
        WriteLine("Type ? for the list of commands.");
    }

    private static void OnLog(string condition, string stackTrace, LogType type)
    {
        switch (type)
        {
            case LogType.Warning:
                WriteLine(string.Format("<color=yellow>{0}</color>", condition));
                break;
            case LogType.Assert:
            case LogType.Error:
            case LogType.Exception:
                WriteLine(string.Format("<color=red>{0}</color>", condition));
                break;
            default:
                WriteLine(condition);
                break;
        }
    }

    private static void WriteLine(string text)
    {
        log += text + "\n";
    }

    /// <summary>
    /// Writes one help line. The keywords of usage (its first word, or each of "a | b") are offered
    /// for completion from then on.
    /// </summary>
    public static void Help(string usage, string description)
    {
        foreach (string keyword in usage.Split('|').Select(part => part.Trim().Split(' ')[0]))
        {
            if (keyword.Length > 0 && !s_helpKeywords.Contains(keyword))
                s_helpKeywords.Add(keyword);
        }
        WriteLine(string.Format("<b>{0}</b>\t{1}", usage, description));
    }

    /// <summary>
    /// Runs one line. Returns false when nothing took it or a call failed.
    /// </summary>
    public static bool Execute(string commandLine)
    {
        string[] command = commandLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (command.Length == 0)
            return false;

        string keyword = command[0].ToLower();
        bool watch = command.Length > 1 && keyword == "call" && command[1] == "-w";
        if (!watch)
            WriteLine("> " + commandLine);

        switch (keyword)
        {
            case "call":
                return Call(command.Skip(watch ? 2 : 1).ToArray(), watch);

            case "timescale":
                float scale;
                if (command.Length < 2 || !float.TryParse(command[1], out scale))
                {
                    WriteLine("usage: timescale N");
                    return false;
                }
                GlobalTimeScale(scale);
                return true;

            case "?":
                Help("call [-w] Type.member", "Show a value by reflection (-w: watch it).");
                Help("timescale N", "Set the game speed.");
                RunHandlers(command);
                return true;
        }

        if (RunHandlers(command))
            return true;

        WriteLine(string.Format("Unknown command \"{0}\".", command[0]));
        return false;
    }

    private static bool RunHandlers(string[] command)
    {
        bool taken = false;
        if (commandHandler != null)
        {
            foreach (Func<string[], bool> handler in commandHandler.GetInvocationList())
            {
                taken |= handler(command);
            }
        }
        return taken;
    }

    private static bool Call(string[] args, bool watch)
    {
        string expression = string.Join(" ", args);
        string output;
        bool succeeded;
        try
        {
            output = string.Format("{0} = {1}", expression, Evaluate(expression));
            succeeded = true;
        }
        catch (Exception e)
        {
            output = string.Format("{0}: {1}", expression, e.Message);
            succeeded = false;
        }

        if (watch && succeeded)
        {
            if (watchHandler != null)
                watchHandler(expression, output);
        }
        else
        {
            WriteLine(output);
        }
        return succeeded;
    }

    /// <summary>
    /// "Type.member.member": the longest leading part that names a type, then its static members,
    /// then each value's members in turn.
    /// </summary>
    private static object Evaluate(string expression)
    {
        string[] parts = expression.Split('.');
        int first = parts.Length - 1;
        Type type = null;
        while (first > 0 && (type = FindType(string.Join(".", parts, 0, first))) == null)
            first--;
        if (type == null)
            throw new ArgumentException("no type named in \"" + expression + "\"");

        object value = null;
        for (int i = first; i < parts.Length; i++)
        {
            value = GetMember(type, value, parts[i]);
            if (value == null)
            {
                if (i < parts.Length - 1)
                    throw new NullReferenceException(parts[i] + " is null");
                break;
            }
            type = value.GetType();
        }
        return value ?? "null";
    }

    private static object GetMember(Type type, object target, string name)
    {
        if (name.EndsWith("()"))
        {
            MethodInfo method = type.GetMethod(name.Substring(0, name.Length - 2), MemberFlags, null, Type.EmptyTypes, null);
            if (method != null)
                return method.Invoke(target, null);
        }

        PropertyInfo property = type.GetProperty(name, MemberFlags);
        if (property != null && property.GetIndexParameters().Length == 0)
            return property.GetValue(target, null);

        FieldInfo field = type.GetField(name, MemberFlags);
        if (field != null)
            return field.GetValue(target);

        throw new MissingMemberException(type.Name, name);
    }

    private static IEnumerable<Type> AllTypes()
    {
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (Type type in types)
                yield return type;
        }
    }

    private static Type FindType(string name)
    {
        return AllTypes().FirstOrDefault(t => t.FullName == name);
    }

    /// <summary>
    /// Completions of the input's last word; start gets where that word begins. The first word is
    /// completed from the commands, the word after "call [-w]" (or after any command) from type and
    /// member names.
    /// </summary>
    public static List<string> AutoCompleteCommand(string input, ref int start)
    {
        start = input.LastIndexOf(' ') + 1;
        string word = input.Substring(start);

        IEnumerable<string> candidates;
        if (start == 0)
        {
            candidates = s_builtIns.Concat(s_helpKeywords);
        }
        else if (word == "-" || word.StartsWith("-"))
        {
            candidates = new string[] { "-w" };
        }
        else
        {
            int dot = word.LastIndexOf('.');
            if (dot < 0)
            {
                candidates = AllTypes().Where(t => t.IsPublic && t.Namespace == null).Select(t => t.Name);
            }
            else
            {
                Type type = FindType(word.Substring(0, dot));
                candidates = type == null ? Enumerable.Empty<string>() :
                    type.GetMembers(MemberFlags)
                        .Where(m => m is FieldInfo || m is PropertyInfo || m is MethodInfo && !((MethodInfo)m).IsSpecialName && ((MethodInfo)m).GetParameters().Length == 0)
                        .Select(m => word.Substring(0, dot + 1) + m.Name + (m is MethodInfo ? "()" : string.Empty));
            }
        }

        return candidates.Where(c => c.StartsWith(word, StringComparison.OrdinalIgnoreCase))
                         .Distinct()
                         .OrderBy(c => c)
                         .ToList();
    }

    /// <summary>
    /// Game speed, never below 0 (0 pauses).
    /// </summary>
    public static void GlobalTimeScale(float scale)
    {
        Time.timeScale = Mathf.Max(0f, scale);
    }

    /// <summary>
    /// While a finger is down, puts it back as the GUI's mouse position in the current GUI space,
    /// which GUI.matrix, areas and scroll views change between controls.
    /// </summary>
    public static void ReapplyVirtualMouse()
    {
        if (Event.current == null || Input.touchCount == 0)
            return;

        Vector2 touch = Input.touches[0].position;
        Event.current.mousePosition = GUIUtility.ScreenToGUIPoint(new Vector2(touch.x, Screen.height - touch.y));
    }
}
