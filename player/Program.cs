// The start of the game off the device: sets up the engine stand-in, loads the first scene, runs frames
// and passes the taps given on the command line, then prints the screen reached.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace Player
{
    /// <summary>
    /// Usage: dotnet run --project player -- [--save DIR] [--seconds N] [--tap NAME]...
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string root = FindRoot();
            string data = Path.Combine(root, "004_Belrino", "Data");
            string save = Path.Combine(root, "save");
            float seconds = 10f;
            var taps = new List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--save": save = args[i + 1]; break;
                    case "--seconds": seconds = float.Parse(args[i + 1]); break;
                    case "--tap": taps.Add(args[i + 1]); break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }

            Startup.Setup(data, save);
            Engine.LoadScene(Startup.FirstScene);
            Startup.Run(seconds);
            Console.WriteLine("screen: " + Startup.Screen());
            foreach (var tap in taps)
            {
                Console.WriteLine(Startup.TapWhenThere(tap) ? "tapped " + tap + ", screen: " + Startup.Screen() : "no " + tap + " to tap");
            }
            Console.WriteLine("screen reached: " + Startup.Screen());
            Engine.Quit();
            return 0;
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Belrino.sln")))
            {
                dir = dir.Parent;
            }
            return dir != null ? dir.FullName : Directory.GetCurrentDirectory();
        }
    }
}
