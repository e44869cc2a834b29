// Stand-in for Unity's engine (UnityEngine): immediate-mode GUI, GUISkin, GUIStyle and TextAnchor (nothing is drawn, no button is ever pressed).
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
        public static GUISkin skin { get; set; }
        public static bool Button(Rect position, string text) { return false; }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
