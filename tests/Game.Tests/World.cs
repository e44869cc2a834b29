using System;

namespace Game.Tests
{
    /// <summary>
    /// One run of the program: the Host's scene built in an AppDomain of its own (the game keeps
    /// static state, as in Unity one process plays one scene), driven by the Host's commands.
    /// Eval runs a non-capturing lambda (an argument is passed beside it) inside that run to read the game's state.
    /// </summary>
    public sealed class World : IDisposable
    {
        readonly AppDomain domain;
        readonly Inside inside;

        public World(string dataFolder = null, bool loader = false)
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataFolder ?? Frames.NewDataFolder());
            domain = AppDomain.CreateDomain("world-" + Guid.NewGuid().ToString("N"), null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            inside = (Inside)domain.CreateInstanceAndUnwrap(typeof(Inside).Assembly.FullName, typeof(Inside).FullName);
            inside.Build(loader);
        }

        public string Run(params string[] lines)
        {
            string output = "";
            foreach (string line in lines) output += inside.Run(line);
            return output;
        }

        public T Eval<T>(Func<T> read)
        {
            return inside.Eval(read);
        }

        public T Eval<TArg, T>(Func<TArg, T> read, TArg arg)
        {
            return inside.Eval(read, arg);
        }

        public void Dispose()
        {
            AppDomain.Unload(domain);
        }

        class Inside : MarshalByRefObject
        {
            public void Build(bool loader) { Host.Scene.Start(Host.Scene.DefaultWorld, loader); }
            public string Run(string line) { return Host.Player.Run(line); }
            public T Eval<T>(Func<T> read) { return read(); }
            public T Eval<TArg, T>(Func<TArg, T> read, TArg arg) { return read(arg); }
            public override object InitializeLifetimeService() { return null; }
        }
    }
}
