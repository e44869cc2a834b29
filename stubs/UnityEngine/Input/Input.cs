// Stand-in for Unity's engine (UnityEngine): Input, keys, mouse and touches as the host sets them.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        // Changes that arrive while the key's last edge is still unseen wait for the next frames, one edge a frame.
        static readonly List<KeyValuePair<KeyCode, bool>> pending = new List<KeyValuePair<KeyCode, bool>>();
        static Touch[] currentTouches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static Touch[] touches { get { return (Touch[])currentTouches.Clone(); } }
        public static int touchCount { get { return currentTouches.Length; } }
        public static Touch GetTouch(int index) { return currentTouches[index]; }

        public static void SetKey(KeyCode key, bool isDown)
        {
            if (down.Contains(key) || up.Contains(key) || pending.Exists(p => p.Key == key))
                pending.Add(new KeyValuePair<KeyCode, bool>(key, isDown));
            else
                Apply(key, isDown);
        }

        public static void SetMouseButton(int button, bool isDown) { SetKey(KeyCode.Mouse0 + button, isDown); }
        public static void SetMousePosition(Vector3 p) { mousePosition = p; }
        public static void SetTouches(params Touch[] touches) { currentTouches = touches ?? new Touch[0]; }

        // Called by EngineLoop after each frame: the edges seen in this frame end, waiting changes come in,
        // touches that began or moved stand still and ended ones lift.
        public static void EndFrame()
        {
            down.Clear();
            up.Clear();
            for (int i = 0; i < pending.Count; i++)
            {
                KeyCode key = pending[i].Key;
                if (down.Contains(key) || up.Contains(key)) continue;
                bool isDown = pending[i].Value;
                pending.RemoveAt(i--);
                Apply(key, isDown);
            }
            List<Touch> left = new List<Touch>();
            foreach (Touch t in currentTouches)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                Touch s = t;
                s.phase = TouchPhase.Stationary;
                left.Add(s);
            }
            currentTouches = left.ToArray();
        }

        // Between tests (EngineLoop.Clear): no key held, no edges, nothing waiting, no touches.
        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            pending.Clear();
            currentTouches = new Touch[0];
            mousePosition = Vector3.zero;
        }

        static void Apply(KeyCode key, bool isDown)
        {
            if (isDown == held.Contains(key)) return;
            if (isDown) { held.Add(key); down.Add(key); }
            else { held.Remove(key); up.Add(key); }
        }
    }
}
