using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in is process-wide: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Runs frames of the engine stand-in; keeps PlayerPrefs in a fresh temporary folder.</summary>
    static class Frames
    {
        public static string NewDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            return folder;
        }

        /// <summary>Runs frames until the condition holds, for at most the given real seconds.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 10f)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                EngineLoop.RunFrame();
                Thread.Sleep(1);
            }
            return true;
        }
    }
}
