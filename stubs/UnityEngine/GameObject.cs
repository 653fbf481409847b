// Stand-in for UnityEngine.GameObject: a named node holding components, with activation, tags, layers and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroyOnLoad;
        internal bool m_isAsset;
        private Transform m_transform;
        private string m_tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_isAsset = Engine.BuildingAsset;
            m_transform = new Transform();
            Attach(m_transform);
            Engine.RegisterGameObject(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        /// <summary>
        /// Any int is stored, unlike Unity, which accepts only layers 0 to 31 and reports an error
        /// for others.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is stored as the tag, unlike Unity, which throws for a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_tag == tag;
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf || m_destroyed)
                {
                    return false;
                }
                Transform parent = m_transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
            {
                ActivationChanged(isActive);
            }
        }

        // Sends Awake/OnEnable or OnDisable through this subtree, whose activeInHierarchy just changed.
        internal void ActivationChanged(bool active)
        {
            if (m_isAsset || m_destroyed)
            {
                return;
            }
            foreach (Component c in m_components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    if (active)
                    {
                        b.OnBecameActive();
                    }
                    else
                    {
                        b.OnBecameInactive();
                    }
                }
            }
            foreach (Transform child in m_transform.Children())
            {
                if (child.gameObject.m_activeSelf)
                {
                    child.gameObject.ActivationChanged(active);
                }
            }
        }

        // ---- components ----

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        public Component AddComponent(Type componentType)
        {
            // Only the first type of each RequireComponent (m_Type0) is added, while Unity also
            // adds the second and third types the attribute can name.
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            AfterAdd(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Awake/OnEnable of a component that joined a live, active object.
        internal void AfterAdd(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null && !m_isAsset)
            {
                Engine.RegisterBehaviour(b);
                if (activeInHierarchy)
                {
                    b.OnBecameActive();
                }
            }
        }

        internal void RemoveComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                b.OnRemoved();
            }
            m_components.Remove(c);
        }

        private static bool Matches(Component c, Type type)
        {
            return !ReferenceEquals(c, null) && !c.m_destroyed && type.IsInstanceOfType(c);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (Matches(c, type))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            object c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)c;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type))
                {
                    return c;
                }
            }
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> result = new List<Component>();
            CollectComponents(type, result);
            return result.ToArray();
        }

        public T[] GetComponents<T>()
        {
            return Cast<T>(GetComponents(typeof(T)));
        }

        public void GetComponents<T>(List<T> results)
        {
            Fill(GetComponents(typeof(T)), results);
        }

        // Clears the list and fills it, as Unity's list forms do.
        private static void Fill<T>(Component[] components, List<T> results)
        {
            results.Clear();
            foreach (Component c in components)
            {
                results.Add((T)(object)c);
            }
        }

        private void CollectComponents(Type type, List<Component> result)
        {
            foreach (Component c in m_components)
            {
                if (Matches(c, type))
                {
                    result.Add(c);
                }
            }
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectComponents(type, result);
            foreach (Transform child in m_transform.Children())
            {
                child.gameObject.CollectInChildren(type, includeInactive, result);
            }
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component[] found = GetComponentsInChildren(type, includeInactive);
            return found.Length > 0 ? found[0] : null;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            object c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)c;
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> result = new List<Component>();
            CollectInChildren(type, includeInactive, result);
            return result.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren<T>(false, results);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            Fill(GetComponentsInChildren(typeof(T), includeInactive), result);
        }

        public Component GetComponentInParent(Type type)
        {
            Component[] found = GetComponentsInParent(type, false);
            return found.Length > 0 ? found[0] : null;
        }

        public T GetComponentInParent<T>()
        {
            object c = GetComponentInParent(typeof(T));
            return c == null ? default(T) : (T)c;
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            List<Component> result = new List<Component>();
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    t.gameObject.CollectComponents(type, result);
                }
            }
            return result.ToArray();
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return Cast<T>(GetComponentsInParent(typeof(T), includeInactive));
        }

        private static T[] Cast<T>(Component[] components)
        {
            T[] result = new T[components.Length];
            for (int i = 0; i < components.Length; i++)
            {
                result[i] = (T)(object)components[i];
            }
            return result;
        }

        // ---- messages ----

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // Calls the named method on every script (enabled or not) of this active object; true if one had it.
        internal bool Deliver(string methodName, object value)
        {
            bool received = false;
            if (!activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null)
                {
                    continue;
                }
                MethodInfo method = Messages.FindForValue(mb.GetType(), methodName, value);
                if (method != null)
                {
                    Messages.Invoke(mb, method, value);
                    received = true;
                }
            }
            return received;
        }

        // ---- lookups ----

        // Finds an active object by name, or by path "a/b" (or "/a/b" from a root).
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                bool rooted = name.StartsWith("/");
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in Engine.SceneObjects())
                {
                    if (go.name != first || (rooted && go.transform.parent != null))
                    {
                        continue;
                    }
                    Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, and null from
        /// FindGameObjectWithTag, unlike Unity, which throws for such a tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.m_tag == tag && go.activeInHierarchy)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }

        // ---- destruction ----

        internal override void DestroyNow()
        {
            if (m_destroyed)
            {
                return;
            }
            if (activeInHierarchy && !m_isAsset)
            {
                foreach (Component c in m_components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null)
                    {
                        b.OnBecameInactive();
                    }
                }
            }
            foreach (Transform child in m_transform.Children())
            {
                child.gameObject.DestroyNow();
            }
            foreach (Component c in m_components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    b.OnRemoved();
                }
                c.m_destroyed = true;
            }
            m_transform.SetParentInternal(null);
            m_destroyed = true;
            Engine.UnregisterGameObject(this);
        }
    }
}
