// Stand-in for Unity's engine (UnityEngine): MonoBehaviour, scripts with messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal Action[] m_calls;
        internal bool m_awake, m_on, m_started;
        internal readonly List<Coroutine> m_routines = new List<Coroutine>();

        internal override void Refresh()
        {
            if (m_destroyed) return;
            bool active = m_go.activeInHierarchy;
            if (active && !m_awake)
            {
                m_awake = true;
                EngineLoop.s_live.Add(this);
                EngineLoop.Send(this, Msg.Awake);
                active = !m_destroyed && m_go.activeInHierarchy;
            }
            bool on = active && m_enabled;
            if (on != m_on)
            {
                m_on = on;
                EngineLoop.Send(this, on ? Msg.OnEnable : Msg.OnDisable);
            }
            if (!active) StopAllCoroutines();
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartRoutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return EngineLoop.StartRoutine(this, (IEnumerator)EngineLoop.Call(m, this), methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Stop(c => c.m_routine == routine); }
        public void StopCoroutine(string methodName) { Stop(c => c.m_method == methodName); }
        public void StopAllCoroutines() { Stop(c => true); }

        void Stop(Predicate<Coroutine> match)
        {
            for (int i = m_routines.Count - 1; i >= 0; i--)
                if (match(m_routines[i])) { m_routines[i].m_done = true; m_routines.RemoveAt(i); }
        }

        public void Invoke(string methodName, float time) { EngineLoop.s_invokes.Add(new EngineLoop.Invocation(this, methodName, time, 0f)); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.s_invokes.Add(new EngineLoop.Invocation(this, methodName, time, repeatRate)); }
        public bool IsInvoking(string methodName) { return EngineLoop.s_invokes.Exists(i => !i.m_done && i.m_owner == this && i.m_method == methodName); }

        /// <summary>
        /// Only the named overload exists here, while Unity also has a parameterless CancelInvoke
        /// that cancels every Invoke of the script.
        /// </summary>
        public void CancelInvoke(string methodName)
        {
            foreach (EngineLoop.Invocation i in EngineLoop.s_invokes)
                if (i.m_owner == this && i.m_method == methodName) i.m_done = true;
        }

        public static void print(object message) { Debug.Log(message); }
    }
}
