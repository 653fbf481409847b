// Stand-in for UnityEngine.GUIUtility: IMGUI control state; no control ever has keyboard focus and no window is open.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUIUtility
    {
        private static readonly Dictionary<int, object> s_stateObjects = new Dictionary<int, object>();

        public static int keyboardControl { get; set; }

        public static bool hasModalWindow
        {
            get { return false; }
        }

        // One state object of the type per control id, made on first use.
        public static object GetStateObject(Type t, int controlID)
        {
            object o;
            if (!s_stateObjects.TryGetValue(controlID, out o) || o.GetType() != t)
            {
                o = Activator.CreateInstance(t);
                s_stateObjects[controlID] = o;
            }
            return o;
        }

        // Screen points to GUI space through GUI.matrix (screen y grows downwards in the GUI as on the screen).
        public static Vector2 ScreenToGUIPoint(Vector2 screenPoint)
        {
            Vector3 p = GUI.matrix.inverse.MultiplyPoint3x4(new Vector3(screenPoint.x, screenPoint.y, 0f));
            return new Vector2(p.x, p.y);
        }
    }
}
