// Stand-in for Unity's engine (UnityEngine): Object, the base of engine objects (null semantics, Instantiate, Destroy, FindObjectsOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        internal int m_id = ++s_nextId;
        internal string m_name = "";
        internal bool m_destroyed;

        public string name
        {
            get { Component c = this as Component; return c != null ? c.gameObject.m_name : m_name; }
            set { Component c = this as Component; if (c != null) c.gameObject.m_name = value; else m_name = value; }
        }

        public int GetInstanceID() { return m_id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
        public static bool operator ==(Object x, Object y) { return ReferenceEquals(y, null) ? Dead(x) : ReferenceEquals(x, null) ? y.m_destroyed : ReferenceEquals(x, y); }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return !Dead(o); }

        public static Object Instantiate(Object original) { return Clone(original, null, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }

        public static void Destroy(Object obj, float t = 0f) { EngineLoop.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

        public static Object FindObjectOfType(Type type) { List<Object> l = FindAll(type, false); return l.Count > 0 ? l[0] : null; }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type) { return ToArray(FindAll(type, false), type); }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

        // GameObjects and their components whose type fits; all = inactive ones and prefabs too.
        internal static List<Object> FindAll(Type type, bool all)
        {
            List<Object> l = new List<Object>();
            foreach (GameObject g in EngineLoop.s_objects)
            {
                if (!all && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) l.Add(g);
                foreach (Component c in g.m_components)
                    if (type.IsInstanceOfType(c)) l.Add(c);
            }
            return l;
        }

        internal static Object[] ToArray(List<Object> l, Type type)
        {
            Array a = Array.CreateInstance(type, l.Count);
            for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
            return (Object[])a;
        }

        // Clones a GameObject tree (or the tree of a component's GameObject) with its components' fields;
        // references to objects inside the tree point at their clones. Other objects are copied memberwise.
        static Object Clone(Object original, Transform parent, bool pose, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject go = comp != null ? comp.gameObject : original as GameObject;
            if (go == null)
            {
                // A copy made here is memberwise, so its arrays, lists and other reference fields
                // are shared with the original, whereas Unity's Instantiate copies the object's
                // serialized data.
                Object o = (Object)original.MemberwiseClone();
                o.m_id = ++s_nextId;
                o.m_name = original.m_name + "(Clone)";
                return o;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> tree = new List<GameObject>();
            GameObject root = CloneTree(go, map, tree);
            root.m_name = go.m_name + "(Clone)";
            foreach (KeyValuePair<Object, Object> p in map)
                if (p.Key is Component && !(p.Key is Transform)) CopyFields((Component)p.Key, (Component)p.Value, map);
            Transform t = root.transform;
            if (!pose) { position = go.transform.position; rotation = go.transform.rotation; }
            t.m_parent = parent;
            if (parent != null) parent.m_children.Add(t);
            t.position = position;
            t.rotation = rotation;
            EngineLoop.s_objects.AddRange(tree);
            EngineLoop.Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> tree)
        {
            GameObject g = new GameObject(src.m_name, false);
            g.tag = src.tag;
            g.layer = src.layer;
            g.m_active = src.m_active;
            map[src] = g;
            tree.Add(g);
            Transform st = src.transform, t = g.transform;
            map[st] = t;
            t.m_pos = st.m_pos;
            t.m_rot = st.m_rot;
            t.m_scale = st.m_scale;
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in st.m_children)
            {
                Transform ct = CloneTree(child.m_go, map, tree).transform;
                ct.m_parent = t;
                t.m_children.Add(ct);
            }
            return g;
        }

        // Fields are copied; arrays and lists are copied with their elements remapped; delegates and objects
        // the new component's own initialisers made (dictionaries...) stay the new component's.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            Behaviour b = src as Behaviour;
            if (b != null) ((Behaviour)dst).m_enabled = b.m_enabled;
            // Every instance field down to the engine base types is copied, private and
            // non-serialized ones included, while Unity's Instantiate copies only serialized
            // fields, so a private field without SerializeField keeps its initializer value in a
            // Unity clone.
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                object v = f.GetValue(src);
                Array a = v as Array;
                IList list = v as IList;
                if (v is Object)
                    v = Remap(v, map);
                else if (a != null && a.Rank == 1)
                {
                    a = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                    v = a;
                }
                else if (list != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList n = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in list) n.Add(Remap(e, map));
                    v = n;
                }
                else if (v is Delegate || (v != null && !(v is string) && !f.FieldType.IsValueType && f.GetValue(dst) != null))
                    continue;
                f.SetValue(dst, v);
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object, c;
            return !ReferenceEquals(o, null) && map.TryGetValue(o, out c) ? c : v;
        }

        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] f;
            if (s_fields.TryGetValue(type, out f)) return f;
            List<FieldInfo> l = new List<FieldInfo>();
            for (Type k = type; k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component); k = k.BaseType)
                l.AddRange(k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return s_fields[type] = l.ToArray();
        }
    }

    /// <summary>
    /// Empty in this stub, which lacks Unity's ScriptableObject.CreateInstance.
    /// </summary>
    public class ScriptableObject : Object { }
}
