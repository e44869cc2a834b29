// Stand-in for Unity's engine (UnityEngine): the frame loop the host drives (the stand-in's own API, not Unity's).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit }

    public static class EngineLoop
    {
        public static float FrameTime = 1f / 30f;
        // The scenes Application.LoadLevel loads, by name: the Host's builders of them.
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static string s_nextScene;

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_live = new List<MonoBehaviour>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<Coroutine> s_routines = new List<Coroutine>();
        static int s_frame;
        static readonly List<Object> s_pending = new List<Object>();
        static readonly List<KeyValuePair<double, Object>> s_timed = new List<KeyValuePair<double, Object>>();
        static readonly string[] s_msgNames = Enum.GetNames(typeof(Msg));
        static readonly Dictionary<Type, MethodInfo[]> s_messages = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal sealed class Invocation
        {
            internal readonly MonoBehaviour m_owner;
            internal readonly string m_method;
            internal readonly float m_rate;
            internal double m_due;
            internal bool m_done;

            internal Invocation(MonoBehaviour owner, string method, float time, float rate)
            {
                m_owner = owner;
                m_method = method;
                m_rate = rate;
                m_due = Time.s_time + time;
            }
        }

        /// <summary>
        /// FixedUpdate and OnGUI each run exactly once per frame. Unity's fixed timestep may run
        /// FixedUpdate zero or several times a frame, and Unity calls OnGUI once per GUI event.
        /// </summary>
        public static void RunFrame()
        {
            // deltaTime is the fixed FrameTime scaled by timeScale, not measured wall time as in
            // Unity, so frames advance the clock by the same amount however long they take.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.unscaledDeltaTime = FrameTime;
            s_frame++;
            s_live.RemoveAll(b => b.m_destroyed);
            MonoBehaviour[] live = s_live.ToArray();
            foreach (MonoBehaviour b in live)
                if (b.m_on && !b.m_started) { b.m_started = true; Send(b, Msg.Start); }
            Pass(live, Msg.FixedUpdate);
            Pass(live, Msg.Update);
            RunInvokes();
            Resume(false);
            Pass(live, Msg.LateUpdate);
            GUI.labels.Clear();
            GUI.buttons.Clear();
            Pass(live, Msg.OnGUI);
            GUI.pressed = null;
            Resume(true);
            s_timed.RemoveAll(p => { if (p.Key > Time.s_time) return false; s_pending.Add(p.Value); return true; });
            while (s_pending.Count > 0)
            {
                Object[] pending = s_pending.ToArray();
                s_pending.Clear();
                foreach (Object o in pending) DestroyNow(o);
            }
            Input.EndFrame();
            Time.s_time += Time.deltaTime;
            Time.s_unscaled += FrameTime;
            Time.frameCount++;
            if (s_nextScene != null) LoadScene();
        }

        // Application.LoadLevel's load: the scene's objects are destroyed and the next scene is built.
        static void LoadScene()
        {
            Action build = Scenes[s_nextScene];
            s_nextScene = null;
            DestroyAll();
            build();
        }

        public static void RunSeconds(float s)
        {
            for (int n = (int)Math.Ceiling(s / FrameTime - 0.001); n > 0; n--) RunFrame();
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in s_live.ToArray())
                if (!b.m_destroyed) Send(b, Msg.OnApplicationQuit);
        }

        // Destroys every object and starts Time and Input afresh (between tests).
        public static void Clear()
        {
            DestroyAll();
            s_objects.Clear();
            s_live.Clear();
            s_invokes.Clear();
            s_routines.Clear();
            s_pending.Clear();
            s_timed.Clear();
            Resources.s_registered.Clear();
            Time.Reset();
            Input.Reset();
        }

        static void DestroyAll()
        {
            for (int guard = 0; s_objects.Count > 0 && guard < 10; guard++)
                foreach (GameObject g in s_objects.ToArray())
                    if (g.transform.m_parent == null) DestroyNow(g);
        }

        // Keeps go out of the scene as a prefab: its scripts get no messages and lookups don't find it,
        // but it stays active, so that Instantiate makes active clones.
        public static void MakePrefab(GameObject go)
        {
            go.m_prefab = true;
            go.m_active = true;
            Refresh(go);
        }

        internal static void Refresh(GameObject go)
        {
            if (go.m_destroyed) return;
            foreach (Component c in go.m_components.ToArray()) c.Refresh();
            foreach (Transform t in go.transform.m_children.ToArray()) Refresh(t.m_go);
        }

        static void Pass(MonoBehaviour[] live, Msg m)
        {
            foreach (MonoBehaviour b in live)
                if (b.m_on && b.m_started) Send(b, m);
        }

        internal static void Send(MonoBehaviour b, Msg m)
        {
            Action a = b.m_calls[(int)m];
            if (a == null) return;
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // The script's own message methods (non-public and inherited ones too), bound to it.
        internal static Action[] Calls(MonoBehaviour b)
        {
            Type type = b.GetType();
            MethodInfo[] ms;
            if (!s_messages.TryGetValue(type, out ms))
            {
                ms = new MethodInfo[s_msgNames.Length];
                for (int i = 0; i < ms.Length; i++)
                {
                    MethodInfo mi = FindMethod(type, s_msgNames[i]);
                    // Only void methods are bound. A Start that returns IEnumerator, which Unity
                    // runs as a coroutine, is never called here.
                    if (mi != null && mi.ReturnType == typeof(void)) ms[i] = mi;
                }
                s_messages[type] = ms;
            }
            Action[] calls = new Action[ms.Length];
            for (int i = 0; i < ms.Length; i++)
                if (ms[i] != null) calls[i] = (Action)Delegate.CreateDelegate(typeof(Action), b, ms[i]);
            return calls;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (s_methods.TryGetValue(key, out m)) return m;
            for (Type k = type; m == null && k != typeof(MonoBehaviour) && k != null; k = k.BaseType)
                m = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return s_methods[key] = m;
        }

        internal static object Call(MethodInfo m, object target)
        {
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static void RunInvokes()
        {
            if (s_invokes.Count == 0) return;
            foreach (Invocation i in s_invokes.ToArray())
            {
                if (i.m_done || i.m_owner.m_destroyed) { i.m_done = true; continue; }
                if (Time.s_time < i.m_due) continue;
                if (i.m_rate > 0f) i.m_due += i.m_rate; else i.m_done = true;
                MethodInfo m = FindMethod(i.m_owner.GetType(), i.m_method);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.m_owner.GetType().Name + "." + i.m_method + " couldn't be called."); i.m_done = true; }
                else Call(m, i.m_owner);
            }
            s_invokes.RemoveAll(i => i.m_done);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner.m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_owner = owner, m_routine = routine, m_method = method };
            owner.m_routines.Add(co);
            s_routines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.m_routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.m_done) return;
            if (!more) { co.m_done = true; co.m_owner.m_routines.Remove(co); return; }
            // Only WaitForSeconds, WaitForEndOfFrame and CustomYieldInstruction are waited on. Any
            // other yielded value, including a Coroutine, resumes the routine on the next frame,
            // whereas Unity waits for a yielded Coroutine to finish.
            co.m_wait = co.m_routine.Current;
            co.m_frame = s_frame;
            WaitForSeconds w = co.m_wait as WaitForSeconds;
            if (w != null) co.m_until = Time.s_time + w.m_seconds;
        }

        // Resumes the coroutines whose wait is over: after Update, or at the end of the frame for WaitForEndOfFrame.
        static void Resume(bool endOfFrame)
        {
            if (s_routines.Count == 0) return;
            foreach (Coroutine co in s_routines.ToArray())
            {
                if (co.m_done || (co.m_wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (!endOfFrame && co.m_frame == s_frame) continue;
                if (co.m_wait is WaitForSeconds && Time.s_time < co.m_until) continue;
                CustomYieldInstruction c = co.m_wait as CustomYieldInstruction;
                if (c != null && c.keepWaiting) continue;
                Step(co);
            }
            s_routines.RemoveAll(co => co.m_done);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            if (t > 0f) s_timed.Add(new KeyValuePair<double, Object>(Time.s_time + t, obj));
            else s_pending.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead."); return; }
            if (go == null && comp == null) { obj.m_destroyed = true; return; }
            List<Component> comps = new List<Component>();
            if (comp != null) comps.Add(comp);
            else CollectTree(go.transform, comps);
            foreach (Component c in comps)
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.m_on) { b.m_on = false; Send(b, Msg.OnDisable); }
            }
            foreach (Component c in comps)
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.m_awake && !b.m_destroyed) Send(b, Msg.OnDestroy);
            }
            foreach (Component c in comps)
            {
                c.m_destroyed = true;
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null) b.StopAllCoroutines();
                if (c is Transform) { c.m_go.m_destroyed = true; s_objects.Remove(c.m_go); }
            }
            if (ReferenceEquals(go, null)) comp.m_go.m_components.Remove(comp);
            else if (go.transform.m_parent != null)
            {
                go.transform.m_parent.m_children.Remove(go.transform);
                go.transform.m_parent = null;
            }
        }

        static void CollectTree(Transform t, List<Component> comps)
        {
            comps.AddRange(t.m_go.m_components);
            foreach (Transform c in t.m_children) CollectTree(c, comps);
        }
    }
}
