// The start: plays the game from its first scene, reading commands from standard input.
using System;
using System.IO;

namespace Host
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Defaults apply when no arguments are given: save.txt, seed 1 and a 1920 by 1080
            // screen.
            string save = "save.txt";
            int seed = 1;
            string[] screen = { "1920", "1080" };
            // Arguments are read in pairs; an unpaired last argument is skipped.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--save")
                    save = args[i + 1];
                else if (args[i] == "--seed")
                    seed = int.Parse(args[i + 1]);
                else if (args[i] == "--screen" && args[i + 1].Split('x').Length == 2)
                    screen = args[i + 1].Split('x');
                else
                {
                    Console.Error.WriteLine("usage: example [--save FILE] [--seed N] [--screen WIDTHxHEIGHT] < commands");
                    return 2;
                }
            }
            // With no save file the game starts with empty prefs. int.Parse throws on non-numeric
            // seed or screen values.
            var game = new Game(Console.Out, seed, File.Exists(save) ? File.ReadAllLines(save) : new string[0], int.Parse(screen[0]), int.Parse(screen[1]));
            string line;
            // The loop ends on quit or at the end of input; either way the prefs are written back.
            while (!game.quit && (line = Console.In.ReadLine()) != null)
                game.Run(line);
            File.WriteAllLines(save, game.SavedPrefs());
            return 0;
        }
    }
}
