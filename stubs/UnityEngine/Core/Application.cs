// Stand-in for Unity's engine (UnityEngine): Application, the data folder and level loading (of the scenes the Host
// registers in EngineLoop.Scenes).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // The scene is loaded at the end of the frame.
        public static void LoadLevel(string name)
        {
            if (EngineLoop.Scenes.ContainsKey(name)) EngineLoop.s_nextScene = name;
            else Debug.Log("Application.LoadLevel(\"" + name + "\"): no such scene in this player.");
        }
    }
}
