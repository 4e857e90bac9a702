// Stand-in for the Unity player: loads the game (or example) assembly given on the command line,
// calls its [RuntimeInitializeOnLoadMethod] methods (the start, which builds the scene), runs
// frames, and takes one user action per line of standard input, printing the screen after each.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: UnityPlayer.exe <game.dll> [--seed N]");
                return 2;
            }
            string path = Path.GetFullPath(args[0]);
            for (int i = 1; i + 1 < args.Length; i++)
                if (args[i] == "--seed") StandIn.Seed(int.Parse(args[i + 1]));

            string folder = Path.GetDirectoryName(path);
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string candidate = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(candidate) ? Assembly.LoadFrom(candidate) : null;
            };
            StandIn.AddResourceFolder(Path.Combine(folder, "Resources"));

            StandIn.Start(Assembly.LoadFrom(path));
            StandIn.Run(StandIn.SecondsPerAction);
            Print();

            string line;
            while (!StandIn.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!StandIn.Do(line)) Console.WriteLine("(nothing happened: " + line + ")");
                Print();
            }
            return 0;
        }

        private static void Print()
        {
            Console.WriteLine("---- screen ----");
            Console.Write(StandIn.Screen());
            Console.WriteLine("----------------");
            Console.Out.Flush();
        }
    }
}
