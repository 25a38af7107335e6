// Creature-scale classes from another version of the plug-in. They need ScaleEnabled, DynamicHP,
// GenerateCreatureScale and ApplyCreatureScaling, which this version's plug-in class lacks, so the build
// leaves this file out (see README). They are kept here unchanged.
using UnityEngine;
using HarmonyLib;

namespace SuperCreatures
{
    /// <summary>
    /// Patch CreatureUtils.GetWeightWithStandardDeviation - replaces the rolled weight
    /// with the plugin's generated creature scale for the given seed.
    /// </summary>
    [HarmonyPatch(typeof(CreatureUtils), "GetWeightWithStandardDeviation")]
    public static class CreatureUtils_GetWeight_Patch
    {
        /// <summary>
        /// Returning false skips the game's own weight roll, so with both switches on the weight
        /// comes only from GenerateCreatureScale for this seed. With either switch off the original
        /// roll runs.
        /// </summary>
        public static bool Prefix(int seed, ref float __result)
        {
            if (SuperCreaturesPlugin.ModEnabled.Value && SuperCreaturesPlugin.ScaleEnabled.Value)
            {
                __result = SuperCreaturesPlugin.GenerateCreatureScale(null, seed);
                return false;
            }
            return true;
        }
    }


    [HarmonyPatch(typeof(Creature), "OnStartClient")]
    public static class Creature_OnStartClient_Scale_Patch
    {
        public static void Postfix(Creature __instance)
        {
            SuperCreaturesPlugin.ApplyCreatureScaling(__instance);
        }
    }
    /// <summary>
    /// Scale creatures loaded from save.
    /// </summary>
    [HarmonyPatch(typeof(Creature), "LoadFromSave")]
    public static class Creature_LoadFromSave_Scale_Patch
    {
        public static void Postfix(Creature __instance)
        {
            SuperCreaturesPlugin.ApplyCreatureScaling(__instance);
        }
    }

    /// <summary>
    /// Scale max HP by the creature's randomized weight.
    /// </summary>
    [HarmonyPatch(typeof(Creature), "get_MaxHp")]
    public static class Creature_MaxHp_Patch
    {
        public static void Postfix(Creature __instance, ref int __result)
        {
            if (SuperCreaturesPlugin.ModEnabled.Value && SuperCreaturesPlugin.ScaleEnabled.Value && SuperCreaturesPlugin.DynamicHP.Value)
            {
                float randomizedWeight = __instance.RandomizedWeight;
                // Weights at or below 0.05 are left alone, as is exactly 1, which would not change
                // anything. For example, base 100 HP at weight 2.5 gives 250, and at weight 0.3
                // gives 30.
                if (randomizedWeight > 0.05f && randomizedWeight != 1f)
                {
                    // Scale HP directly by weight multiplier - completely uncapped
                    __result = Mathf.Max(1, Mathf.RoundToInt(__result * randomizedWeight));
                }
            }
        }
    }

    // =========================================================================
    // LOCAL CREATURE SCALE FALLBACKS
    // Re-apply creature scaling whenever a creature is picked up, dropped,
    // held or updated in the inventory.
    // =========================================================================

    /// <summary>
    /// Local pickup fallback.
    /// </summary>
    [HarmonyPatch(typeof(Item), "PickUp")]
    public static class Item_PickUp_Scale_Patch
    {
        public static void Postfix(Item __instance)
        {
            // The "as" cast only matches when the Item itself is a Creature. Items that only carry
            // a Creature component are not rescaled here.
            var creature = __instance as Creature;
            if (creature != null)
            {
                SuperCreaturesPlugin.ApplyCreatureScaling(creature);
            }
        }
    }

    /// <summary>
    /// Local drop fallback (keeps scale visually consistent).
    /// </summary>
    [HarmonyPatch(typeof(Item), "Drop")]
    public static class Item_Drop_Scale_Patch
    {
        public static void Postfix(Item __instance)
        {
            var creature = __instance as Creature;
            if (creature != null)
            {
                SuperCreaturesPlugin.ApplyCreatureScaling(creature);
            }
        }
    }

    /// <summary>
    /// Fallback after fish are dropped.
    /// </summary>
    [HarmonyPatch(typeof(Fish), "OnDrop")]
    public static class Fish_OnDrop_Scale_Patch
    {
        public static void Postfix(Fish __instance)
        {
            // Here the Creature is looked up as a component, unlike the Item casts above.
            var creature = __instance.GetComponent<Creature>();
            if (creature != null)
            {
                SuperCreaturesPlugin.ApplyCreatureScaling(creature);
            }
        }
    }

    /// <summary>
    /// Fallback scaling for creatures that are held.
    /// </summary>
    [HarmonyPatch(typeof(PlayerHolding), "SetHeldItem")]
    public static class PlayerHolding_SetHeldItem_Scale_Patch
    {
        public static void Postfix(Item item)
        {
            // A null item also fails the cast, so clearing the held item does nothing.
            var creature = item as Creature;
            if (creature != null)
            {
                SuperCreaturesPlugin.ApplyCreatureScaling(creature);
            }
        }
    }

    /// <summary>
    /// Fallback for inventory updates.
    /// </summary>
    [HarmonyPatch(typeof(PlayerInventory), "UpdateHeldItem")]
    public static class PlayerInventory_UpdateHeldItem_Scale_Patch
    {
        public static void Postfix(PlayerInventory __instance)
        {
            try
            {
                // Exceptions from destroyed or half-built objects are swallowed so that inventory
                // updates continue.
                if (__instance.SyncedCurItem != null)
                {
                    var creature = __instance.SyncedCurItem as Creature;
                    if (creature != null)
                    {
                        SuperCreaturesPlugin.ApplyCreatureScaling(creature);
                    }
                }
            }
            catch
            {
                // Ignore errors from null colliders or destroyed objects.
            }
        }
    }


    /// <summary>
    /// Keeps re-applying the creature's target scale in LateUpdate
    /// in case another script resets it.
    /// </summary>
    public class SuperCreatureScaler : MonoBehaviour
    {
        private Creature _creature;
        private Vector3 _targetScale = Vector3.one;
        private bool _initialized = false;

        /// <summary>
        /// LateUpdate does nothing until this has been called, and the scale is applied at once
        /// here rather than on the next frame.
        /// </summary>
        public void Initialize(Creature creature, Vector3 targetScale)
        {
            _creature = creature;
            _targetScale = targetScale;
            _initialized = true;
            ApplyScale();
        }

        public void ApplyScale()
        {
            // Targets near zero are ignored so that a creature is never collapsed to an invisible
            // size. A squared length of 0.001 is about 0.03 in length.
            if (_targetScale.sqrMagnitude > 0.001f)
            {
                this.transform.localScale = _targetScale;
            }
        }

        private void LateUpdate()
        {
            // When the mod or scaling is turned off, this stops enforcing the target but does not
            // restore the previous scale.
            if (!_initialized || !SuperCreaturesPlugin.ModEnabled.Value || !SuperCreaturesPlugin.ScaleEnabled.Value) return;

            // Re-apply if something reset the scale
            if ((this.transform.localScale - _targetScale).sqrMagnitude > 0.0001f)
            {
                this.transform.localScale = _targetScale;
            }
        }
    }
}
