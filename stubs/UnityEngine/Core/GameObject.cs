// Stand-in for Unity's engine (UnityEngine): GameObject, components, active state, tags and lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true, m_prefab;
        readonly Transform m_transform = new Transform();

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            m_name = name;
            Attach(m_transform);
            if (register) EngineLoop.s_objects.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept, while Unity only accepts layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy { get { return IsActive(true); } }

        // Active along the parent chain; inScene also treats prefabs (outside the scene) as inactive.
        internal bool IsActive(bool inScene)
        {
            if (m_destroyed) return false;
            for (Transform t = m_transform; t != null; t = t.m_parent)
                if (!t.m_go.m_active || (inScene && t.m_go.m_prefab)) return false;
            return true;
        }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;
            EngineLoop.Refresh(this);
        }

        public void SetActiveRecursively(bool state)
        {
            SetFlags(m_transform, state);
            EngineLoop.Refresh(this);
        }

        static void SetFlags(Transform t, bool state)
        {
            t.m_go.m_active = state;
            foreach (Transform c in t.m_children) SetFlags(c, state);
        }

        internal void Attach(Component c)
        {
            c.m_go = this;
            m_components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null) b.m_calls = EngineLoop.Calls(b);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            c.Refresh();
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponentInChildren(Type type)
        {
            List<Component> l = InChildren(type, false);
            return l.Count > 0 ? l[0] : null;
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return InChildren(typeof(T), includeInactive).ConvertAll(c => (T)(object)c).ToArray();
        }

        List<Component> InChildren(Type type, bool includeInactive)
        {
            List<Component> l = new List<Component>();
            if (includeInactive || IsActive(false)) Collect(type, includeInactive, l);
            return l;
        }

        void Collect(Type type, bool includeInactive, List<Component> l)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c)) l.Add(c);
            foreach (Transform t in m_transform.m_children)
                if (includeInactive || t.m_go.m_active) t.m_go.Collect(type, includeInactive, l);
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                Component c = t.m_go.IsActive(false) ? t.m_go.GetComponent(type) : null;
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        // Active objects only; a name with '/' is a path ending at the object, "/a/b" starting at a root.
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject g in EngineLoop.s_objects)
                if (g.activeInHierarchy && g.Matches(parts)) return g;
            return null;
        }

        bool Matches(string[] parts)
        {
            Transform t = m_transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (i == 0 && parts[0].Length == 0 && parts.Length > 1) return t == null;
                if (t == null || t.m_go.m_name != parts[i]) return false;
                t = t.m_parent;
            }
            return true;
        }

        /// <summary>
        /// Any tag string is accepted here. A tag that is not defined gives null (and an empty
        /// array from FindGameObjectsWithTag), unlike Unity, which throws for a tag missing from
        /// its tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in EngineLoop.s_objects)
                if (g.tag == tag && g.activeInHierarchy) return g;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.s_objects.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }
}
