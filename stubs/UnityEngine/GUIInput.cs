// Not a Unity API: the IMGUI passes of the UnityEngine stand-in. Each frame the engine calls OnGUI on the active
// behaviours that have it once an event, as Unity does within a frame: a Layout event, the input's event (a
// MouseUp) where the host tapped or typed since the last frame, a KeyDown and a KeyUp of the key that Input
// presses in this frame, then a Repaint event; the controls drawn in the Repaint are kept for the host's screen
// print. The host's tap of a caption presses the next input pass's button or toggle with that caption, and its
// typing fills that pass's text field of that name (GUI.SetNextControlName, else fieldN, counted in each
// script's OnGUI), which takes the keyboard focus with the caret after the text.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class GUIInput
    {
        private static readonly List<string> s_drawn = new List<string>();
        private static List<string> s_lastFrame = new List<string>();
        private static readonly List<string> s_pressed = new List<string>();
        private static readonly Dictionary<string, string> s_typed = new Dictionary<string, string>();
        private static int s_fields;

        internal static string nextControlName;

        // The controls drawn in the last frame, one a line.
        public static IList<string> LastFrame
        {
            get { return s_lastFrame; }
        }

        // True when a button or toggle of that caption was drawn in the last frame; its next pass presses it.
        public static bool Press(string caption)
        {
            s_pressed.Add(caption);
            return s_lastFrame.Exists(line => line.EndsWith("] " + caption));
        }

        // True when a text field of that name was drawn in the last frame; its next pass takes the text.
        public static bool Type(string name, string text)
        {
            s_typed[name] = text;
            return s_lastFrame.Exists(line => line.StartsWith("[field " + name + ":"));
        }

        internal static void Pass(Behaviour[] behaviours)
        {
            KeyCode key = Input.released;
            List<EventType> types = new List<EventType> { EventType.Layout };
            if (s_pressed.Count > 0 || s_typed.Count > 0)
            {
                types.Add(EventType.MouseUp);
            }
            if (key != KeyCode.None)
            {
                types.Add(EventType.KeyDown);
                types.Add(EventType.KeyUp);
            }
            types.Add(EventType.Repaint);
            foreach (EventType type in types)
            {
                s_drawn.Clear();
                foreach (Behaviour b in behaviours)
                {
                    MonoBehaviour mb = b as MonoBehaviour;
                    System.Reflection.MethodInfo onGUI = mb != null && mb.m_started && mb.isActiveAndEnabled ? Messages.Find(mb.GetType(), "OnGUI") : null;
                    if (onGUI != null)
                    {
                        Event.current = new Event { type = type, keyCode = type == EventType.KeyDown || type == EventType.KeyUp ? key : KeyCode.None };
                        s_fields = 0;
                        Messages.Invoke(mb, onGUI, null);
                    }
                }
            }
            Event.current = null;
            s_pressed.Clear();
            s_typed.Clear();
            s_lastFrame = new List<string>(s_drawn);
        }

        // The caption without rich-text tags, as it is read on the screen.
        private static string Plain(string text)
        {
            return Regex.Replace(text ?? string.Empty, "</?(b|i|size|color)(=[^>]*)?>", string.Empty).Trim();
        }

        internal static void Label(string text)
        {
            nextControlName = null;
            if (!string.IsNullOrEmpty(Plain(text)))
            {
                s_drawn.Add("\"" + Plain(text) + "\"");
            }
        }

        internal static bool Button(string text)
        {
            nextControlName = null;
            string caption = Plain(text);
            s_drawn.Add("[button] " + caption);
            if (Event.current.type == EventType.MouseUp && s_pressed.Remove(caption))
            {
                return true;
            }
            return false;
        }

        internal static bool Toggle(bool value, string text)
        {
            nextControlName = null;
            string caption = Plain(text);
            if (Event.current.type == EventType.MouseUp && s_pressed.Remove(caption))
            {
                value = !value;
            }
            s_drawn.Add((value ? "[toggle on] " : "[toggle off] ") + caption);
            return value;
        }

        internal static string TextField(string text)
        {
            string given = nextControlName;
            string name = given ?? "field" + (++s_fields);
            nextControlName = null;
            string typed;
            bool isTyped = false;
            if (Event.current.type == EventType.MouseUp && s_typed.Remove(name, out typed))
            {
                isTyped = true;
                text = typed;
                GUI.FocusControl(given);
            }
            if (given != null && given == GUI.GetNameOfFocusedControl())
            {
                // The focused field's caret: after the typed text, else kept within the text.
                TextEditor editor = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
                editor.pos = editor.selectPos = isTyped ? text.Length : System.Math.Min(editor.pos, text.Length);
            }
            s_drawn.Add("[field " + name + ": " + text + "]");
            return text;
        }
    }
}
