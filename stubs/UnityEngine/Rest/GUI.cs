// Stand-in for Unity's engine (UnityEngine): immediate-mode GUI, GUISkin, GUIStyle and TextAnchor (nothing is drawn: GUI keeps the labels and buttons
// OnGUI drew in the last frame, and the button the Host pressed returns true in the next OnGUI).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUISkin : ScriptableObject { }

    public class GUIStyle
    {
        public string name { get; set; }
        public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
    }

    public class GUI
    {
        // The stand-in's own, for the Host: what OnGUI drew in the last frame (EngineLoop clears them before
        // each OnGUI pass) and the text of the button pressed for the next OnGUI pass.
        public static readonly List<string> labels = new List<string>(), buttons = new List<string>();
        public static string pressed;

        public static GUISkin skin { get; set; }
        public static bool Button(Rect position, string text) { buttons.Add(text); return text == pressed; }
        public static void Label(Rect position, string text) { labels.Add(text); }
        public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
    }
}
