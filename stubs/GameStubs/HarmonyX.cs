// Stand-in for the one member of HarmonyX (BepInEx's Harmony) that Lib.Harmony lacks and the plug-in calls.
namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        /// <summary>Removes every patch made under this instance's own Id.</summary>
        public static void UnpatchSelf(this Harmony harmony)
        {
            harmony.UnpatchAll(harmony.Id);
        }
    }
}
