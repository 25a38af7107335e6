using System.Collections.Generic;
using HarmonyLib;

namespace SuperCreatures
{
    /// <summary>
    /// Makes the slot machine's spin by the Slot Machine settings and hands it to the game as the game
    /// does: ten slots drawn by the category weights from the items the filter takes, the won slot's
    /// skin by the rarity chances or the forced skin, and Common skins on the other slots.
    /// </summary>
    [HarmonyPatch(typeof(SlotMachineManager), "RollRandom")]
    public static class SlotMachineManagerPatch
    {
        /// <summary>
        /// The item ID that stands for the boat in a spin.
        /// </summary>
        private const byte BoatItemId = 255;
        private const int SlotCount = 10;

        /// <summary>
        /// All takes every item, and each other filter the items of its category, told from the item
        /// itself. BoatsOnly takes no item, as the boat is not an Item.
        /// </summary>
        public static bool MatchesItem(Item item, SlotItemFilter filter)
        {
            if (filter == SlotItemFilter.All) return true;
            return item != null && filter != SlotItemFilter.BoatsOnly && GetCategory(item) == filter;
        }

        /// <summary>
        /// Runs after SlotMachineManager_RollRandom_Patch, which writes 100 into SlotLegendaryChance
        /// for SlotAlwaysLegendary. With the mod disabled, or nothing to spin, the game's spin runs.
        /// </summary>
        [HarmonyPriority(Priority.Low)]
        public static bool Prefix(Player roller)
        {
            if (!SuperCreaturesPlugin.ModEnabled.Value) return true;

            // The boat stands in the pool as null.
            List<Item> all = new List<Item>();
            if (SlotMachine.AvailableItems != null)
            {
                foreach (Item it in SlotMachine.AvailableItems) if (it != null) all.Add(it);
            }
            if (!SlotMachine.ExcludeBoat) all.Add(null);
            if (all.Count == 0) return true;

            SlotItemFilter filter = SuperCreaturesPlugin.ItemFilter.Value;
            List<Item> pool = all.FindAll(it => it == null ? filter == SlotItemFilter.All || filter == SlotItemFilter.BoatsOnly : MatchesItem(it, filter));
            // A filter that leaves nothing keeps the whole pool.
            if (pool.Count == 0) pool = all;
            List<float> weights = pool.ConvertAll(GetWeight);

            byte[] itemIDs = new byte[SlotCount];
            byte[] itemSkins = new byte[SlotCount];
            byte rolled = (byte)UnityEngine.Random.Range(0, SlotCount);
            for (int i = 0; i < SlotCount; i++)
            {
                Item item = pool[Draw(weights)];
                SkinPreset preset = GetPreset(item);
                itemIDs[i] = item != null ? item.ID : BoatItemId;
                itemSkins[i] = preset != null ? preset.GetRandomSkinIndex(i == rolled ? RollRarity() : Rarity.Common) : (byte)0;
            }

            // The forced skin is the one the overlay lists at that index: the same preset, for the same filter.
            int forcedSkin = SuperCreaturesPlugin.SpecificSkinIndex.Value;
            SkinPreset forcedPreset = forcedSkin >= 0 ? SuperCreaturesPlugin.GetSamplePresetForFilter(filter) : null;
            int owner = forcedPreset != null && forcedSkin < forcedPreset.Skins.Count ? all.FindIndex(it => GetPreset(it) == forcedPreset) : -1;
            if (owner >= 0)
            {
                itemIDs[rolled] = all[owner] != null ? all[owner].ID : BoatItemId;
                itemSkins[rolled] = (byte)forcedSkin;
            }

            SlotMachine.Roll(roller, itemIDs, itemSkins, rolled);
            return false;
        }

        /// <summary>
        /// The filter of the item's category, from its type and name, or All for an item of no
        /// category. Guns other than sniper rifles and shotguns go with the assault rifles.
        /// </summary>
        private static SlotItemFilter GetCategory(Item item)
        {
            if (item is FishingRod) return SlotItemFilter.FishingRodsOnly;
            string name = (item.GetName() ?? string.Empty).ToLowerInvariant();
            if (name.Contains("sniper")) return SlotItemFilter.SnipersOnly;
            if (name.Contains("shotgun")) return SlotItemFilter.ShotgunsOnly;
            if (ContainsAny(name, "knife", "machete", "sword", "axe", "dagger")) return SlotItemFilter.KnivesOnly;
            if (ContainsAny(name, "rifle", "gun", "pistol", "revolver")) return SlotItemFilter.AssaultRiflesOnly;
            return SlotItemFilter.All;
        }

        private static bool ContainsAny(string text, params string[] words)
        {
            foreach (string word in words) if (text.Contains(word)) return true;
            return false;
        }

        /// <summary>
        /// The category weight of an item, or of the boat for null. An item of no category weighs 1.
        /// </summary>
        private static float GetWeight(Item item)
        {
            if (item == null) return SuperCreaturesPlugin.BoatWeight.Value;
            switch (GetCategory(item))
            {
                case SlotItemFilter.FishingRodsOnly: return SuperCreaturesPlugin.FishingRodWeight.Value;
                case SlotItemFilter.SnipersOnly: return SuperCreaturesPlugin.SniperWeight.Value;
                case SlotItemFilter.KnivesOnly: return SuperCreaturesPlugin.KnifeWeight.Value;
                case SlotItemFilter.ShotgunsOnly: return SuperCreaturesPlugin.ShotgunWeight.Value;
                case SlotItemFilter.AssaultRiflesOnly: return SuperCreaturesPlugin.FirearmsWeight.Value;
                default: return 1f;
            }
        }

        /// <summary>
        /// Draws an index by weight, so a weight of 0 never comes up while another is above 0. With
        /// every weight at 0 each is as likely. The fishing patch draws with it too.
        /// </summary>
        internal static int Draw(List<float> weights)
        {
            float total = 0f;
            foreach (float weight in weights) total += weight;
            if (total <= 0f) return UnityEngine.Random.Range(0, weights.Count);

            float roll = UnityEngine.Random.Range(0f, total);
            for (int i = 0; i < weights.Count; i++)
            {
                if (roll < weights[i]) return i;
                roll -= weights[i];
            }
            // Random.Range may return the total itself.
            return weights.FindLastIndex(weight => weight > 0f);
        }

        /// <summary>
        /// Legendary with SlotLegendaryChance %, else Rare with SlotRareChance %, else Common.
        /// </summary>
        private static Rarity RollRarity()
        {
            if (UnityEngine.Random.Range(0, 100) < SuperCreaturesPlugin.SlotLegendaryChance.Value) return Rarity.Legendary;
            if (UnityEngine.Random.Range(0, 100) < SuperCreaturesPlugin.SlotRareChance.Value) return Rarity.Rare;
            return Rarity.Common;
        }

        private static SkinPreset GetPreset(Item item)
        {
            return item != null ? item.SkinPreset : SuperCreaturesPlugin.GetBoatSkinPreset();
        }
    }
}
