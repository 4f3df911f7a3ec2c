using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// The start: dotnet run --project host [-- --script FILE] [--seed N]. Reads typed commands from standard input or
    /// the script and prints what they show.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string script = null;
            int seed = 1;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--script")
                {
                    script = args[i + 1];
                }
                else if (args[i] == "--seed")
                {
                    seed = int.Parse(args[i + 1]);
                }
            }

            string saveFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "arcade-shooter");
            var session = new Session(saveFolder, seed);
            TextReader input = script == null ? Console.In : File.OpenText(script);
            string line;
            while (!session.Quit && (line = input.ReadLine()) != null)
            {
                if (script != null)
                {
                    Console.WriteLine("> " + line);
                }

                string shown = session.Run(line);
                if (shown.Length > 0)
                {
                    Console.WriteLine(shown);
                }
            }

            // The end of the input quits the application too.
            if (!session.Quit)
            {
                session.Run("quit");
            }

            return 0;
        }
    }
}
