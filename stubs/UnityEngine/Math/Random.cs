// Stand-in for Unity's engine (UnityEngine): Random, the engine's random numbers from one System.Random.
namespace UnityEngine
{
    public static class Random
    {
        const int Steps = 1 << 24;
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static float value { get { return rng.Next(Steps) / (float)Steps; } }

        public static int Range(int min, int max) { return min < max ? rng.Next(min, max) : max < min ? rng.Next(max + 1, min + 1) : min; }
    }
}
