using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The player's commands, one a line: wait S, key K, hold K, release K, click PATH, tap NATION,
    /// swipe left|right, screen, quit. Each runs the frames it takes (wait S: S seconds of frames at the
    /// fixed step, the game's clock running at Time.timeScale) and returns what it has to say.
    /// </summary>
    public static class Player
    {
        public static bool Quit { get; private set; }

        public static string Run(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "wait":
                    float seconds;
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return "usage: wait SECONDS";
                    EngineLoop.RunSeconds(seconds);
                    return "";
                case "key":
                    string held = Run("hold " + arg);
                    return held.Length > 0 ? held : Run("release " + arg);
                case "hold":
                case "release":
                    KeyCode key;
                    if (arg.Length == 0 || !char.IsLetter(arg[0]) || !Enum.TryParse(arg, true, out key)) return "no key " + arg;
                    Input.SetKey(key, parts[0] == "hold");
                    EngineLoop.RunFrame();
                    return "";
                case "click": return Click(arg);
                case "tap": return Tap(arg);
                case "swipe":
                    if (arg != "left" && arg != "right") return "usage: swipe left|right";
                    Swipe(arg == "left" ? -1 : 1);
                    return "";
                case "screen": return Screen();
                case "quit":
                    EngineLoop.Quit();
                    Quit = true;
                    return "";
                default: return "commands: wait S, key K, hold K, release K, click PATH, tap NATION, swipe left|right, screen, quit";
            }
        }

        // Clicks the UI item at that object path if it is on screen and its collider takes clicks, or else the
        // GUI button with that text that OnGUI drew.
        static string Click(string path)
        {
            GameObject go = GameObject.Find(path);
            tk2dUIItem item = go != null ? go.GetComponent<tk2dUIItem>() : null;
            if (item == null && GUI.buttons.Contains(path))
            {
                // Its GUI.Button returns true in the next OnGUI; the release takes a frame more, as a tap's does.
                GUI.pressed = path;
                EngineLoop.RunFrame();
                EngineLoop.RunFrame();
                return "";
            }
            if (item == null) return "no button " + path + " on screen";
            Collider c = go.GetComponent<Collider>();
            if (c != null && !c.enabled) return path + " is not clickable now";
            item.SimulateClick();
            EngineLoop.RunFrame();
            return "";
        }

        // Presses and releases the mouse over the nation as the main camera shows it.
        static string Tap(string nation)
        {
            GameObject go = GameObject.Find(nation);
            if (go == null || go.GetComponent<NationView>() == null) return "no nation " + nation;
            Camera cam = Camera.main;
            Vector3 p = cam.WorldToScreenPoint(go.transform.position);
            RaycastHit hit;
            string note = p.z > 0 && Physics.Raycast(cam.ScreenPointToRay(p), out hit, 10000f, 1 << Scene.SelectorLayer)
                && (hit.point - go.transform.position).magnitude < 5f ? "" : nation + " is not in view";
            Input.SetMousePosition(new Vector3(p.x, p.y, 0f));
            Input.SetMouseButton(0, true);
            EngineLoop.RunFrame();
            Input.SetMouseButton(0, false);
            EngineLoop.RunFrame();
            return note;
        }

        // Drags the mouse across the middle of the screen over a few frames.
        static void Swipe(int direction)
        {
            float w = UnityEngine.Screen.width, y = UnityEngine.Screen.height / 2f;
            for (int i = 0; i <= 6; i++)
            {
                Input.SetMousePosition(new Vector3(w / 2f + direction * w * (i / 6f - 0.5f) * 0.6f, y, 0f));
                Input.SetMouseButton(0, i < 6);
                EngineLoop.RunFrame();
            }
        }

        /// <summary>The current menu, the texts of the active text meshes, the buttons that can be clicked and what OnGUI drew.</summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            Menuswitcher menus = UnityEngine.Object.FindObjectOfType<Menuswitcher>();
            sb.AppendLine("menu: " + (menus != null ? menus.currentMenu.ToString() : "none"));
            foreach (tk2dTextMesh t in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>())
            {
                Renderer r = t.GetComponent<Renderer>();
                if (!string.IsNullOrEmpty(t.text) && t.text.Trim().Length > 0 && (r == null || r.enabled))
                    sb.AppendLine(Path(t.transform) + ": " + t.text);
            }
            var buttons = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>()
                .Where(b => b.GetComponent<Collider>() == null || b.GetComponent<Collider>().enabled).Select(b => b.name);
            sb.Append("buttons: " + string.Join(" ", buttons));
            foreach (string label in GUI.labels) sb.Append("\nGUI label: " + label);
            foreach (string button in GUI.buttons) sb.Append("\nGUI button: " + button);
            return sb.ToString();
        }

        static string Path(Transform t)
        {
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }
    }
}
