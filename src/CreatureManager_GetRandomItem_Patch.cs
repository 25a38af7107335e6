using System;
using System.Collections.Generic;
using HarmonyLib;

namespace SuperCreatures
{
    /// <summary>
    /// Weights the game's pick of what bites by the Fishing Multipliers: a rare fish counts
    /// RareFishMultiplier times, a boss or mini-boss BossHookMultiplier times, and other kinds keep
    /// their weight. The bait's weight list is the game's shared data, so it is only read.
    /// </summary>
    [HarmonyPatch(typeof(CreatureManager), "GetRandomItem")]
    public static class CreatureManager_GetRandomItem_Patch
    {
        /// <summary>
        /// The rare fish, by name, as the Fishing tab's label lists them.
        /// </summary>
        private static readonly string[] RareFish = { "Dripper", "Shark", "Gar" };

        /// <summary>
        /// With the mod disabled, or an empty list, the game's own pick runs.
        /// </summary>
        public static bool Prefix(List<ItemInfoWeight> weights, ref Fishable __result)
        {
            if (!SuperCreaturesPlugin.ModEnabled.Value || weights == null || weights.Count == 0) return true;

            List<float> scaled = weights.ConvertAll(w => w.Weight * GetMultiplier(w.Fishable));
            __result = weights[SlotMachineManagerPatch.Draw(scaled)].Fishable;
            return false;
        }

        private static float GetMultiplier(Fishable fishable)
        {
            Item item = fishable != null ? fishable.ItemToSpawn : null;
            if (item == null) return 1f;
            float multiplier = 1f;
            if (Array.IndexOf(RareFish, item.GetName()) >= 0) multiplier *= SuperCreaturesPlugin.RareFishMultiplier.Value;
            Creature creature = item as Creature;
            if (creature != null && creature.BossType != BossType.None) multiplier *= SuperCreaturesPlugin.BossHookMultiplier.Value;
            return multiplier;
        }
    }
}
