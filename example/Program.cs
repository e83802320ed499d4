// The player's entry point: reads commands from standard input, prints the screen to standard
// output. See README.md for the commands.
using System;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            GamePlayer player = GamePlayer.Start();
            string line;
            while (!player.HasQuit && (line = Console.ReadLine()) != null)
            {
                string output = player.Run(line);
                if (output.Length > 0) Console.Write(output);
            }
            player.Quit();
            return 0;
        }
    }
}
