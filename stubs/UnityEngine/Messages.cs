// Part of the UnityEngine stand-in (not a Unity API): finds script message methods by name through reflection and calls them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();

        // Methods of that name on the script's class or its bases, nearest first.
        private static MethodInfo[] Candidates(Type type, string name)
        {
            (Type, string) key = (type, name);
            MethodInfo[] found;
            if (s_cache.TryGetValue(key, out found))
            {
                return found;
            }
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    {
                        list.Add(m);
                    }
                }
            }
            found = list.ToArray();
            s_cache[key] = found;
            return found;
        }

        public static MethodInfo Find(Type type, string name)
        {
            foreach (MethodInfo m in Candidates(type, name))
            {
                if (m.GetParameters().Length == 0)
                {
                    return m;
                }
            }
            return null;
        }

        // A method taking the value (or nothing), as SendMessage and Invoke pick it.
        public static MethodInfo FindForValue(Type type, string name, object value)
        {
            MethodInfo noArgs = null;
            foreach (MethodInfo m in Candidates(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    noArgs = noArgs ?? m;
                }
                else if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))
                {
                    return m;
                }
            }
            return noArgs;
        }

        // Calls a script method as the engine does: an exception is logged and does not stop the frame.
        public static object Invoke(object target, MethodInfo method, object value)
        {
            object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target as Object);
            }
            return null;
        }

        public static object Call(object target, string name)
        {
            MethodInfo method = Find(target.GetType(), name);
            return method == null ? null : Invoke(target, method, null);
        }
    }
}
