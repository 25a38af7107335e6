using System;

namespace SuperCreatures.Example
{
    public static class Program
    {
        /// <summary>
        /// Lays out the world, loads the plug-in, then runs one command a line from standard input.
        /// </summary>
        public static void Main()
        {
            World world = new World();
            world.LoadPlugin();
            Console.Write(World.Usage);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                {
                    world.UnloadPlugin();
                    Console.WriteLine("The plug-in is destroyed, and its patches are removed.");
                    return;
                }
                Console.Write(world.Execute(line));
            }
        }
    }
}
