using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using HarmonyLib;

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
                    string id = typeof(SuperCreaturesPlugin).GetCustomAttribute<BepInPlugin>().GUID, modMenuId = id + ".modmenu";
                    int before = PatchedUnder(id);
                    world.UnloadPlugin();
                    Console.WriteLine("The plug-in is destroyed. Methods patched under {0}: {1} before, {2} after. Its menu-mod postfix, under its own id {3}, stays on {4}.",
                        id, before, PatchedUnder(id), modMenuId, PatchedUnder(modMenuId));
                    return;
                }
                Console.Write(world.Execute(line));
            }
        }

        /// <summary>How many methods hold a patch under the Harmony id, by Harmony's own record.</summary>
        private static int PatchedUnder(string id)
        {
            return Harmony.GetAllPatchedMethods().Count(method => Harmony.GetPatchInfo(method).Owners.Contains(id));
        }
    }
}
