// Stand-in for Unity's engine (UnityEngine): Resources, the assets the host registered by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>();

        public static Object Load(string path) { Object o; return s_registered.TryGetValue(path, out o) ? o : null; }

        // A registered GameObject is an asset: a prefab outside the scene (see EngineLoop.MakePrefab).
        public static void Register(string name, Object obj)
        {
            s_registered[name] = obj;
            GameObject go = obj as GameObject;
            if (go != null) EngineLoop.MakePrefab(go);
        }

        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.ToArray(Object.FindAll(type, true), type); }
    }
}
