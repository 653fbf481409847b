// Stand-in for UnityEngine.Object: base of every engine object (names, ids, destruction, cloning, lookups).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextInstanceId = 1;

        private int m_instanceId;
        private string m_name = "";
        internal bool m_destroyed;

        public Object()
        {
            m_instanceId = s_nextInstanceId++;
        }

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return m_instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && ReferenceEquals(o, null))
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        // A destroyed object compares equal to null, as in Unity.
        private static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = IsAlive(a);
            bool aliveB = IsAlive(b);
            if (!aliveA || !aliveB)
            {
                return aliveA == aliveB;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        // Destruction takes effect at the end of the current frame (or at once outside a frame), as in Unity.
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, while Unity refuses to destroy an asset
        /// unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            obj.DestroyNow();
        }

        // Instantiate of an object outside a GameObject tree (a material, an asset): a field-by-field copy.
        internal Object CloneObject()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_instanceId = s_nextInstanceId++;
            return copy;
        }

        // Marks the object dead and lets subclasses tear down (GameObject trees, components).
        internal virtual void DestroyNow()
        {
            m_destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.transform.root.gameObject.m_dontDestroyOnLoad = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        // Active scene objects of the type: GameObjects, or components on active GameObjects.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c) && c)
                    {
                        result.Add(c);
                    }
                }
            }
            return result.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T));
            T[] result = new T[found.Length];
            Array.Copy(found, result, found.Length);
            return result;
        }
    }
}
