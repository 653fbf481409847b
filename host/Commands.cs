// The frame loop and the typed commands: Unity runs the frames and turns taps and typing into messages;
// here the frames run at the settings' rate and the commands come from standard input, one a line.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

public class Commands
{
    public const string Help =
        "tap NAME|PATH       tap an object (its UIButton onClick, or its OnClick), or an OnGUI button or toggle by caption\n" +
        "type NAME|PATH TEXT type text into an input field (a value 0..1 into a slider), or an OnGUI text field by name\n" +
        "key KEY             press and release a key (a KeyCode name, e.g. F12)\n" +
        "daemon TYPE         make the daemon of that type (CDaemon<TYPE>.Create), e.g. CommandLineUI\n" +
        "screen              print the open windows and the active objects with their labels' texts\n" +
        "frames N            run N frames before the next command\n" +
        "load SCENE          load a scene\n" +
        "quit                quit";

    // Components marking an object as a window on the screen print; null until it is set.
    public static Type WindowType;

    private readonly HostSettings m_settings;
    private readonly TextWriter m_out;
    private readonly BlockingCollection<string> m_lines = new BlockingCollection<string>();
    private int m_waitFrames;

    public Commands(HostSettings settings, TextWriter output)
    {
        m_settings = settings;
        m_out = output;
    }

    // Runs frames until Application.Quit, taking the input's commands in order after each frame; the end of
    // the input quits once the commands before it are done.
    public void Run(TextReader input)
    {
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                m_lines.Add(line);
            }
            m_lines.Add("quit");
        });
        reader.IsBackground = true;
        reader.Start();

        float frameTime = 1f / m_settings.FramesPerSecond;
        Stopwatch clock = Stopwatch.StartNew();
        long frame = 0;
        string command;
        while (!Engine.QuitRequested)
        {
            Engine.Tick(frameTime);
            m_settings.ApplyNetworkAddresses();
            if (m_waitFrames > 0)
            {
                m_waitFrames--;
            }
            while (m_waitFrames == 0 && !Engine.QuitRequested && m_lines.TryTake(out command))
            {
                Execute(command);
            }
            frame++;
            int wait = (int)(frame * frameTime * 1000 - clock.ElapsedMilliseconds);
            if (wait > 0)
            {
                Thread.Sleep(wait);
            }
        }
    }

    public void Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        string verb = words[0].ToLowerInvariant();
        if (verb == "quit")
        {
            Application.Quit();
        }
        else if (verb == "screen")
        {
            m_out.Write(Screen());
        }
        else if (verb == "frames" && words.Length == 2 && int.TryParse(words[1], out int frames))
        {
            m_waitFrames = frames;
        }
        else if (verb == "load" && words.Length == 2)
        {
            Application.LoadLevel(words[1]);
        }
        else if (verb == "key" && words.Length == 2 && Enum.TryParse(words[1], true, out KeyCode key))
        {
            Input.Release(key);
        }
        else if (verb == "daemon" && words.Length == 2 && typeof(CDaemon).Assembly.GetType(words[1]) is Type daemon && daemon.IsSubclassOf(typeof(CDaemon)))
        {
            daemon.GetMethod("Create", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy).Invoke(null, null);
        }
        else if ((verb == "tap" && words.Length >= 2) || (verb == "type" && words.Length == 3))
        {
            string name = verb == "tap" ? line.Trim().Substring(3).Trim() : words[1];
            GameObject go = GameObject.Find(name);
            if (go == null && (verb == "tap" ? GUIInput.Press(name) : GUIInput.Type(name, words[2])))
            {
                // An OnGUI control drawn in the last frame: the next frame's pass takes it.
            }
            else if (go == null)
            {
                m_out.WriteLine("no active object " + name);
            }
            else if (verb == "tap")
            {
                // As NGUI's input layer on a tap: press, release, click.
                go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
            else if (go.GetComponent<UISlider>() != null && float.TryParse(words[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value))
            {
                // As a drag of the slider's thumb to the value (0 to 1).
                go.GetComponent<UISlider>().value = value;
            }
            else if (go.GetComponent<UIInput>() == null)
            {
                m_out.WriteLine(name + " is no input field");
            }
            else
            {
                go.GetComponent<UIInput>().value = words[2];
            }
        }
        else
        {
            m_out.WriteLine(Help);
        }
    }

    // The scene's name, the open windows, then each active object indented under its parent, with its
    // label's text, its input's value, and whether it is a button; then the OnGUI controls of the last frame.
    public static string Screen()
    {
        StringBuilder text = new StringBuilder("scene " + Application.loadedLevelName + "\n");
        if (WindowType != null)
        {
            text.Append("windows:");
            foreach (UnityEngine.Object window in UnityEngine.Object.FindObjectsOfType(WindowType))
            {
                text.Append(" " + ((Component)window).name);
            }
            text.Append("\n");
        }
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            if (go.transform.parent == null)
            {
                Print(text, go.transform, 0);
            }
        }
        if (GUIInput.LastFrame.Count > 0)
        {
            text.Append("gui:\n");
            foreach (string control in GUIInput.LastFrame)
            {
                text.Append("  " + control + "\n");
            }
        }
        return text.ToString();
    }

    private static void Print(StringBuilder text, Transform t, int depth)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        text.Append(new string(' ', depth * 2) + t.name);
        if (t.GetComponent<UIButton>() != null)
        {
            text.Append(" [button]");
        }
        if (t.GetComponent<UIInput>() != null)
        {
            text.Append(" [input: " + t.GetComponent<UIInput>().value + "]");
        }
        if (t.GetComponent<UILabel>() != null)
        {
            text.Append(" \"" + t.GetComponent<UILabel>().text + "\"");
        }
        text.Append("\n");
        for (int i = 0; i < t.childCount; i++)
        {
            Print(text, t.GetChild(i), depth + 1);
        }
    }
}
