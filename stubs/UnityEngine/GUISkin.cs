// Stand-in for UnityEngine.GUISkin: the set of IMGUI styles, each kept by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUISkin : Object
    {
        private readonly Dictionary<string, GUIStyle> m_styles = new Dictionary<string, GUIStyle>(System.StringComparer.OrdinalIgnoreCase);

        public GUISkin()
        {
            label = Named("label");
            box = Named("box");
            button = Named("button");
            verticalScrollbar = Named("verticalscrollbar");
        }

        private GUIStyle Named(string styleName)
        {
            GUIStyle style = new GUIStyle { name = styleName };
            m_styles[styleName] = style;
            return style;
        }

        public GUIStyle label { get; set; }

        public GUIStyle box { get; set; }

        public GUIStyle button { get; set; }

        public GUIStyle verticalScrollbar { get; set; }

        // The style of that name (any case); a new empty style for an unknown name, as Unity warns and does.
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style;
            return m_styles.TryGetValue(styleName, out style) ? style : new GUIStyle();
        }
    }
}
