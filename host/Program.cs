using System;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: builds the game's scenes, runs the frames and reads the player's commands from
    /// standard input, one a line, printing the game's log as it goes.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var dataPath = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "save");
            Application.logMessageReceived += (message, stackTrace, type) =>
                Console.WriteLine(type == LogType.Log ? message : $"[{type}] {message}");
            Console.WriteLine("save folder: " + dataPath);
            Console.WriteLine("commands: " + Commands.Help);
            GameSetup.Start(dataPath);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Commands.Run(line)) break;
            }
            return 0;
        }
    }
}
