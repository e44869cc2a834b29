using System;
using System.Linq;

namespace Host
{
    /// <summary>The program's start: builds the scene, then plays the commands read from standard input.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string world = args.FirstOrDefault(a => a != Scene.LoaderOption);
            Scene.Start(world ?? Scene.DefaultWorld, args.Contains(Scene.LoaderOption));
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
