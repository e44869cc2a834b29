using System;

namespace Host
{
    /// <summary>The program's start: builds the scene, then plays the commands read from standard input.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scene.Build(args.Length > 0 ? args[0] : Scene.DefaultWorld);
            string line;
            while (!Player.Quit && (line = Console.ReadLine()) != null)
            {
                string output = Player.Run(line);
                if (output.Length > 0) Console.WriteLine(output);
            }
            if (!Player.Quit) Player.Run("quit");
            return 0;
        }
    }
}
