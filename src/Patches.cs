#pragma warning disable CS0618
using System.Reflection;
using UnityEngine;
using HarmonyLib;

namespace SuperCreatures
{
    /// <summary>
    /// Apply drip to a creature when it is initialized as bait, by chance or always.
    /// </summary>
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
    [HarmonyPatch(typeof(SlotMachineManager), "RollRandom")]
    public static class SlotMachineManager_RollRandom_Patch
    {
        public static void Prefix(Player roller, out int __state)
        {
            __state = SuperCreaturesPlugin.SlotLegendaryChance.Value;
            if (!SuperCreaturesPlugin.ModEnabled.Value) return;

            if (SuperCreaturesPlugin.SlotAlwaysLegendary.Value)
            {
                // This writes the config entry itself, so the postfix puts the user's chance back
                // after the roll.
                SuperCreaturesPlugin.SlotLegendaryChance.Value = 100;
            }
        }

        public static void Postfix(int __state)
        {
            SuperCreaturesPlugin.SlotLegendaryChance.Value = __state;
        }
    }

    /// <summary>
    /// Patch PlayerCamera.Update to keep mouse cursor visible when our config menu is open.
    /// </summary>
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

    [HarmonyPatch(typeof(PlayerHolding), "SecondaryInput")]
    public static class SC_PlayerHolding_SecondaryInput_Patch
    {
        public static bool Prefix()
        {
            if (SuperCreaturesPlugin.IsMenuOpen) return false;
            return true;
        }
    }

    [HarmonyPatch(typeof(PlayerPunching), "PunchInput")]
    public static class SC_PlayerPunching_PunchInput_Patch
    {
        public static bool Prefix()
        {
            if (SuperCreaturesPlugin.IsMenuOpen) return false;
            return true;
        }
    }

    [HarmonyPatch(typeof(FishingRod), "PrimaryInput")]
    public static class SC_FishingRod_PrimaryInput_Patch
    {
        public static bool Prefix()
        {
            if (SuperCreaturesPlugin.IsMenuOpen) return false;
            return true;
        }
    }

    [HarmonyPatch(typeof(FishingRod), "SecondaryInput")]
    public static class SC_FishingRod_SecondaryInput_Patch
    {
        public static bool Prefix()
        {
            if (SuperCreaturesPlugin.IsMenuOpen) return false;
            return true;
        }
    }

}
