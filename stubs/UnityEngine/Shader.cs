// Stand-in for UnityEngine.Shader: a named shader; Find gives the one shader of each name.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        private Shader(string name)
        {
            this.name = name;
        }

        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_shaders.TryGetValue(name, out shader))
            {
                shader = new Shader(name);
                s_shaders[name] = shader;
            }
            return shader;
        }
    }
}
