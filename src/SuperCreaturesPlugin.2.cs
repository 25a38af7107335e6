#pragma warning disable CS0618
using System;
using System.Reflection;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using HarmonyLib;
using FishNet;
using FishNet.Object;
using FishNet.Managing;
using FishNet.Transporting;
using FishNet.Serializing;
using FishNet.Connection;
using FishNet.Transporting.Tugboat;

namespace SuperCreatures
{
    /// <summary>
    /// Patch CreatureUtils.GetWeightWithStandardDeviation - replaces the rolled weight
    /// with the plugin's generated creature scale for the given seed.
    /// </summary>
    // === CREATURE SCALE PATCH ===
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


    // === CREATURE SCALE PATCH ===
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
    // === CREATURE SCALE PATCH ===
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
    // === CREATURE HP PATCHES ===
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

    // === DRIP PATCHES ===

    /// <summary>
    /// Apply drip to a creature when it is initialized as bait, by chance or always.
    /// </summary>
    // === DRIP + METALLIC PATCHES ===
    [HarmonyPatch(typeof(Item), "InitializeBait")]
    public static class Item_InitializeBait_Drip_Patch
    {
        private static FieldInfo _isDripField = typeof(Creature).GetField("_isDrip", BindingFlags.Instance | BindingFlags.NonPublic);

        public static void Prefix(Item __instance)
        {
            if (!SuperCreaturesPlugin.ModEnabled.Value || __instance == null) return;

            // InitializeBait lives on Item, so __instance may be a Creature
            // or an item that carries a Creature component.
            Creature creature = __instance as Creature;
            if (creature == null)
                creature = __instance.GetComponent<Creature>();
            if (creature != null)
            {
                // A creature counts as a boss if it has a BossType or a HP multiplier above 1.
                // Bosses are skipped unless AllowBosses is set.
                if ((creature.BossType != BossType.None || creature.BossHpMultiplier > 1f) && !SuperCreaturesPlugin.AllowBosses.Value)
                    return;
                // Random.Range with ints excludes the upper bound and yields 0 to 99. A chance of
                // 0 never applies, and 100 or more always applies; 25 matches 25 of the 100
                // values.
                bool shouldApplySuper = SuperCreaturesPlugin.AlwaysSuper.Value || UnityEngine.Random.Range(0, 100) < SuperCreaturesPlugin.SuperCreatureChance.Value;
                if (shouldApplySuper)
                {
                        creature.SetDrip();
                        try
                        {
                            // The static lookup may have returned null at type load, so it is
                            // retried here before each use.
                            if (_isDripField == null) _isDripField = typeof(Creature).GetField("_isDrip", BindingFlags.Instance | BindingFlags.NonPublic);
                            if (_isDripField != null)
                            {
                                // The cast yields null if the field is not a SyncVar<bool>, and
                                // then only SetDrip's own effect remains.
                                var syncVar = _isDripField.GetValue(creature) as FishNet.Object.Synchronizing.SyncVar<bool>;
                                if (syncVar != null)
                                {
                                    // Writing the FishNet SyncVar directly sets the networked drip
                                    // flag as well as whatever SetDrip changed.
                                    syncVar.Value = true;
                                }
                            }
                            // The mesh is swapped only when both the filter and a DripMesh exist.
                            // Any exception in the reflection or the swap is dropped, and SetDrip
                            // has already run.
                            MeshFilter mf = creature.GetComponent<MeshFilter>();
                            if (mf != null && creature.DripMesh != null)
                            {
                                mf.mesh = creature.DripMesh;
                            }
                        }
                        catch { }
                }
            }
        }
    }
    // === SKINS + DRIP PATCHES ===

    /// <summary>
    /// Apply drip to the hooked creature when HookItem is called, by chance or always.
    /// </summary>
    [HarmonyPatch(typeof(CreatureManager), "HookItem")]
    public static class CreatureManager_HookItem_Patch
    {
        private static FieldInfo _isDripField = typeof(Creature).GetField("_isDrip", BindingFlags.Instance | BindingFlags.NonPublic);

        public static void Postfix(Item itemPrefab, Bait bait)
        {
            if (!SuperCreaturesPlugin.ModEnabled.Value) return;

            // Prefer the item assigned to the bait; fall back to the passed prefab.
            Item prefab = (bait != null && bait.ItemOnBait != null) ? bait.ItemOnBait : itemPrefab;
            if (prefab == null) return;

            // This runs after HookItem, so drip is applied to the prefab's Creature component
            // after the game's hook logic.
            Creature creature = prefab.GetComponent<Creature>();
            if (creature != null)
            {
                if ((creature.BossType != BossType.None || creature.BossHpMultiplier > 1f) && !SuperCreaturesPlugin.AllowBosses.Value)
                    return;
                bool shouldApplySuper = SuperCreaturesPlugin.AlwaysSuper.Value || UnityEngine.Random.Range(0, 100) < SuperCreaturesPlugin.SuperCreatureChance.Value;
                if (shouldApplySuper)
                {
                    creature.SetDrip();

                    try
                    {
                        if (_isDripField == null) _isDripField = typeof(Creature).GetField("_isDrip", BindingFlags.Instance | BindingFlags.NonPublic);
                        if (_isDripField != null)
                        {
                            var syncVar = _isDripField.GetValue(creature) as FishNet.Object.Synchronizing.SyncVar<bool>;
                            if (syncVar != null)
                            {
                                syncVar.Value = true;
                            }
                        }
                        MeshFilter mf = creature.GetComponent<MeshFilter>();
                        if (mf != null && creature.DripMesh != null)
                        {
                            mf.mesh = creature.DripMesh;
                        }
                    }
                    catch { }
                }
            }

        }
    }

    /// <summary>
    /// Force the legendary chance to 100 when rolling (only if SlotAlwaysLegendary).
    /// </summary>
    // === SLOT MACHINE PATCHES ===
    [HarmonyPatch(typeof(SlotMachineManager), "RollRandom")]
    public static class SlotMachineManager_RollRandom_Patch
    {
        public static void Prefix(Player roller)
        {
            if (!SuperCreaturesPlugin.ModEnabled.Value) return;

            if (SuperCreaturesPlugin.SlotAlwaysLegendary.Value)
            {
                // This writes the config entry itself, not a per-roll value, so 100 stays in the
                // entry until it is changed.
                SuperCreaturesPlugin.SlotLegendaryChance.Value = 100;
            }
        }
    }

    /// <summary>
    /// Patch PlayerCamera.Update to keep mouse cursor visible when our config menu is open.
    /// </summary>
    // === MENU PATCHES ===
    [HarmonyPatch(typeof(PlayerCamera), "Update")]
    public static class SC_PlayerCamera_Update_Patch
    {
        /// <summary>
        /// As a postfix this runs after the game's Update, so any cursor lock made during that
        /// frame is undone while the menu is open.
        /// </summary>
        public static void Postfix()
        {
            if (SuperCreaturesPlugin.IsMenuOpen)
            {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }
        }
    }

    /// <summary>
    /// Patch PlayerCamera.ToggleMouse to prevent the game from capturing the cursor during menu access.
    /// </summary>
    // === MENU PATCHES ===
    [HarmonyPatch(typeof(PlayerCamera), "ToggleMouse")]
    public static class SC_PlayerCamera_ToggleMouse_Patch
    {
        /// <summary>
        /// While the menu is open, ToggleMouse never runs and the cursor is always left unlocked
        /// and visible. When the menu is closed, the call passes through unchanged.
        /// </summary>
        public static bool Prefix(ref bool unlock)
        {
            if (SuperCreaturesPlugin.IsMenuOpen)
            {
                unlock = true;
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Patch PlayerCamera.MouseInput to disable camera rotation when our config menu is open.
    /// </summary>
    // === MENU PATCHES ===
    [HarmonyPatch(typeof(PlayerCamera), "MouseInput")]
    public static class SC_PlayerCamera_MouseInput_Patch
    {
        /// <summary>
        /// Returning false skips the game's camera rotation for the whole time the menu is open.
        /// </summary>
        public static bool Prefix()
        {
            if (SuperCreaturesPlugin.IsMenuOpen) return false;
            return true;
        }
    }

    /// <summary>
    /// Patch PlayerInventory.ScrollSlotInput to prevent tool switching while our menu is open.
    /// </summary>
    // === MENU PATCHES ===
    [HarmonyPatch(typeof(PlayerInventory), "ScrollSlotInput")]
    public static class SC_PlayerInventory_ScrollSlotInput_Patch
    {
        /// <summary>
        /// Skipping the original stops scroll-wheel slot changes while the menu is open.
        /// </summary>
        public static bool Prefix()
        {
            if (SuperCreaturesPlugin.IsMenuOpen) return false;
            return true;
        }
    }

    /// <summary>
    /// Patch PlayerHolding to prevent tool usage while our menu is open.
    /// </summary>
    // === MENU PATCHES ===
    [HarmonyPatch(typeof(PlayerHolding), "PrimaryInput")]
    public static class SC_PlayerHolding_PrimaryInput_Patch
    {
        /// <summary>
        /// The held-item, punch and fishing rod input patches below follow the same rule: the
        /// original is skipped only while the menu is open.
        /// </summary>
        public static bool Prefix()
        {
            if (SuperCreaturesPlugin.IsMenuOpen) return false;
            return true;
        }
    }

    // === MENU PATCHES ===
    [HarmonyPatch(typeof(PlayerHolding), "SecondaryInput")]
    public static class SC_PlayerHolding_SecondaryInput_Patch
    {
        public static bool Prefix()
        {
            if (SuperCreaturesPlugin.IsMenuOpen) return false;
            return true;
        }
    }

    // === MENU PATCHES ===
    [HarmonyPatch(typeof(PlayerPunching), "PunchInput")]
    public static class SC_PlayerPunching_PunchInput_Patch
    {
        public static bool Prefix()
        {
            if (SuperCreaturesPlugin.IsMenuOpen) return false;
            return true;
        }
    }

    // === MENU PATCHES ===
    [HarmonyPatch(typeof(FishingRod), "PrimaryInput")]
    public static class SC_FishingRod_PrimaryInput_Patch
    {
        public static bool Prefix()
        {
            if (SuperCreaturesPlugin.IsMenuOpen) return false;
            return true;
        }
    }

    // === MENU PATCHES ===
    [HarmonyPatch(typeof(FishingRod), "SecondaryInput")]
    public static class SC_FishingRod_SecondaryInput_Patch
    {
        public static bool Prefix()
        {
            if (SuperCreaturesPlugin.IsMenuOpen) return false;
            return true;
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
