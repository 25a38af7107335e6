/*
 * Tests of the slot machine, drip catches, fish bites and the menu mod's settings page. Each test
 * drives the shared fixture's world through World.Execute commands and then reads what the plug-in
 * left behind. It reads the slot machine's shown slots, the ": drip" mark on hooked catches,
 * per-kind bite counts, and label text. The settings come back to defaults in the GameTest
 * constructor, so each test sets only what it needs and keeps the seeded random numbers.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SuperCreatures.Tests
{
    public class SlotMachineTests : GameTest
    {
        public SlotMachineTests(GameFixture fixture) : base(fixture) { }

        /// <summary>Spins once, as the example's roll does; the slots' item names and skins.</summary>
        private List<(string Item, ItemSkin Skin)> Roll()
        {
            World.Execute("roll");
            // One entry is built for each shown ID, pairing the item's name with the skin its
            // preset holds at the ShownItemSkins index of the same position. An ID equal to BoatID
            // takes its name and preset from BoatManager.Boat instead of World.Items.
            return SlotMachine.ShownItemIDs.Select((id, i) =>
            {
                bool boat = id == SlotMachine.BoatID;
                SkinPreset preset = boat ? BoatManager.Boat.SkinPreset : World.Items[id].SkinPreset;
                return (boat ? "Boat" : World.Items[id].GetName(), preset.Skins[SlotMachine.ShownItemSkins[i]]);
            }).ToList();
        }

        private ItemSkin WonSkin(List<(string Item, ItemSkin Skin)> slots)
        {
            // ShownRolled indexes into the list that Roll returns, so this is the skin of the
            // winning slot.
            return slots[SlotMachine.ShownRolled].Skin;
        }

        [Theory]
        [InlineData(SlotItemFilter.KnivesOnly, "Knife")]
        [InlineData(SlotItemFilter.SnipersOnly, "Sniper Rifle")]
        [InlineData(SlotItemFilter.AssaultRiflesOnly, "Assault Rifle")]
        [InlineData(SlotItemFilter.FishingRodsOnly, "Fishing Rod")]
        [InlineData(SlotItemFilter.ShotgunsOnly, "Shotgun")]
        [InlineData(SlotItemFilter.BoatsOnly, "Boat")]
        public void Filter_KeepsEverySlotInItsCategory(SlotItemFilter filter, string item)
        {
            SuperCreaturesPlugin.ItemFilter.Value = filter;
            // Five spins are checked, and every slot of each spin must carry the filter's item,
            // not just the won one.
            for (int spin = 0; spin < 5; spin++) Assert.All(Roll(), slot => Assert.Equal(item, slot.Item));
        }

        [Fact]
        public void ZeroWeight_KeepsItsCategoryOut()
        {
            SuperCreaturesPlugin.KnifeWeight.Value = 0f;
            SuperCreaturesPlugin.BoatWeight.Value = 0f;
            // With both weights at zero, none of ten spins may show a Knife or a Boat in any slot.
            for (int spin = 0; spin < 10; spin++) Assert.All(Roll(), slot => Assert.DoesNotContain(slot.Item, new[] { "Knife", "Boat" }));
        }

        [Fact]
        public void RarityChances_RuleTheWonSlot_AndOtherSlotsAreCommon()
        {
            SuperCreaturesPlugin.SlotLegendaryChance.Value = 0;
            SuperCreaturesPlugin.SlotRareChance.Value = 0;
            // With the legendary and rare chances both at 0, every slot, the won one included,
            // comes out Common.
            for (int spin = 0; spin < 5; spin++) Assert.All(Roll(), slot => Assert.Equal(Rarity.Common, slot.Skin.Rarity));

            SuperCreaturesPlugin.SlotRareChance.Value = 100;
            // The rare chance at 100 makes the won slot Rare while the legendary chance stays at
            // 0.
            Assert.Equal(Rarity.Rare, WonSkin(Roll()).Rarity);

            SuperCreaturesPlugin.SlotAlwaysLegendary.Value = true;
            for (int spin = 0; spin < 5; spin++)
            {
                List<(string Item, ItemSkin Skin)> slots = Roll();
                Assert.Equal(Rarity.Legendary, WonSkin(slots).Rarity);
                // With the always-legendary setting on, the won slot is Legendary and exactly nine
                // slots stay Common, so the other slots never share the won slot's rarity.
                Assert.Equal(9, slots.Count(slot => slot.Skin.Rarity == Rarity.Common));
            }
        }

        [Fact]
        public void ForcedSkin_ChosenOnTheOverlay_IsTheOneWon()
        {
            Open();
            World.Execute("click Slot Machine");
            // The > arrow steps the filter on from All before the skin is forced. The won item is
            // then expected to be a Knife and its skin index 3 to be named Frost.
            World.Execute("click >");
            World.Execute("click Force Specific Skin");
            World.Execute("click [#3]");
            Assert.Equal(3, SuperCreaturesPlugin.SpecificSkinIndex.Value);

            List<(string Item, ItemSkin Skin)> slots = Roll();
            Assert.Equal("Knife", slots[SlotMachine.ShownRolled].Item);
            Assert.Equal("Frost", WonSkin(slots).Name);
        }

        [Fact]
        public void ModDisabled_LeavesTheGamesSpin()
        {
            SuperCreaturesPlugin.ModEnabled.Value = false;
            SuperCreaturesPlugin.SlotAlwaysLegendary.Value = true;
            SuperCreaturesPlugin.ItemFilter.Value = SlotItemFilter.KnivesOnly;
            List<(string Item, ItemSkin Skin)> slots = Roll();
            Assert.All(slots, slot => Assert.Equal(Rarity.Common, slot.Skin.Rarity));
            // With the mod off, the knife filter and always-legendary are both ignored, so at
            // least one slot is not a Knife.
            Assert.Contains(slots, slot => slot.Item != "Knife");
            // The legendary chance still reads its default of 50, so a disabled spin writes
            // nothing back into the settings.
            Assert.Equal(50, SuperCreaturesPlugin.SlotLegendaryChance.Value);
        }

        [Theory]
        [InlineData(SlotItemFilter.All, "Knife,Sniper Rifle,Assault Rifle,Fishing Rod,Shotgun,Lantern")]
        [InlineData(SlotItemFilter.KnivesOnly, "Knife")]
        [InlineData(SlotItemFilter.SnipersOnly, "Sniper Rifle")]
        [InlineData(SlotItemFilter.AssaultRiflesOnly, "Assault Rifle")]
        [InlineData(SlotItemFilter.FishingRodsOnly, "Fishing Rod")]
        [InlineData(SlotItemFilter.ShotgunsOnly, "Shotgun")]
        [InlineData(SlotItemFilter.BoatsOnly, "")]
        public void MatchesItem_TakesTheItemsOfItsFilter(SlotItemFilter filter, string items)
        {
            // MatchesItem is called directly over AvailableItems, keeping their order. Under All
            // the Lantern is taken too, while BoatsOnly takes none of these items and joins to "".
            IEnumerable<string> taken = SlotMachine.AvailableItems.Where(it => SlotMachineManagerPatch.MatchesItem(it, filter)).Select(it => it.GetName());
            Assert.Equal(items, string.Join(",", taken));
        }
    }

    public class DripTests : GameTest
    {
        public DripTests(GameFixture fixture) : base(fixture) { }

        private int DripCatches(string fish, int catches)
        {
            // A catch counts as drip when the hook command's output contains ": drip".
            return Enumerable.Range(0, catches).Count(_ => World.Execute("hook " + fish).Contains(": drip"));
        }

        [Fact]
        public void AlwaysSuper_MakesEveryCatchDrip()
        {
            SuperCreaturesPlugin.SuperCreatureChance.Value = 0;
            SuperCreaturesPlugin.AlwaysSuper.Value = true;
            // AlwaysSuper wins over a chance of 0, so all 10 catches drip.
            Assert.Equal(10, DripCatches("Minnow", 10));
            // The Minnow itself is not marked drip afterwards, so the drip stays on the catch and
            // never reaches the shared fish.
            Assert.False(World.Fish["Minnow"].IsDrip);
        }

        [Fact]
        public void Chance_OfNoneLeavesEveryCatchPlain_OfAHundredMakesEveryOneDrip()
        {
            SuperCreaturesPlugin.SuperCreatureChance.Value = 0;
            Assert.Equal(0, DripCatches("Bass", 20));
            SuperCreaturesPlugin.SuperCreatureChance.Value = 100;
            Assert.Equal(20, DripCatches("Bass", 20));
        }

        [Theory]
        [InlineData("Kraken")]
        [InlineData("Leviathan")]
        [InlineData("Catfish")]
        public void Bosses_StayPlain_UnlessAllowBosses(string boss)
        {
            SuperCreaturesPlugin.AlwaysSuper.Value = true;
            // Even with AlwaysSuper on, a boss gives no drip catch until AllowBosses is set.
            Assert.Equal(0, DripCatches(boss, 5));
            SuperCreaturesPlugin.AllowBosses.Value = true;
            Assert.Equal(5, DripCatches(boss, 5));
        }

        [Fact]
        public void ModDisabled_ChangesNoCatch()
        {
            SuperCreaturesPlugin.AlwaysSuper.Value = true;
            SuperCreaturesPlugin.ModEnabled.Value = false;
            // With the mod off, AlwaysSuper is ignored and none of five catches drips.
            Assert.Equal(0, DripCatches("Dripper", 5));
        }
    }

    public class FishingTests : GameTest
    {
        public FishingTests(GameFixture fixture) : base(fixture) { }

        /// <summary>How many of the given kinds bite out of 3000, from the same seed.</summary>
        private int Bites(params string[] kinds)
        {
            // Reseeding with 11 on each call makes two calls differ only by the settings. Lines
            // without ':' are skipped. A line like "Shark: 12" splits into the kind "Shark", which
            // is trimmed and matched, and the count 12.
            UnityEngine.Random.InitState(11);
            return World.Execute("bite 3000").Split('\n').Where(l => l.Contains(':'))
                .Where(l => kinds.Contains(l.Split(':')[0].Trim())).Sum(l => int.Parse(l.Split(':')[1]));
        }

        [Fact]
        public void RareFishMultiplier_BringsMoreRareFish()
        {
            SuperCreaturesPlugin.RareFishMultiplier.Value = 1f;
            int plain = Bites("Dripper", "Shark", "Gar");
            SuperCreaturesPlugin.RareFishMultiplier.Value = 5f;
            // A multiplier of 5 has to more than double the rare bites counted at 1.
            Assert.True(Bites("Dripper", "Shark", "Gar") > plain * 2);
        }

        [Fact]
        public void BossHookMultiplier_BringsMoreBosses()
        {
            int plain = Bites("Kraken", "Leviathan");
            SuperCreaturesPlugin.BossHookMultiplier.Value = 5f;
            // The plain count uses the default boss multiplier of 1.
            Assert.True(Bites("Kraken", "Leviathan") > plain * 2);
        }

        [Fact]
        public void ModDisabled_LeavesTheGamesPick()
        {
            SuperCreaturesPlugin.ModEnabled.Value = false;
            int game = Bites("Dripper", "Shark", "Gar", "Kraken", "Leviathan");
            SuperCreaturesPlugin.RareFishMultiplier.Value = 10f;
            SuperCreaturesPlugin.BossHookMultiplier.Value = 10f;
            // With the mod off, multipliers of 10 leave the bite counts equal to the game's own
            // counts from the same seed.
            Assert.Equal(game, Bites("Dripper", "Shark", "Gar", "Kraken", "Leviathan"));
        }

        [Fact]
        public void BaitWeights_AreUnchangedAfterBites()
        {
            // Each weight object is kept with its value. The comparison then catches both a
            // replaced object and a changed Weight, so multipliers must not stay in the bait
            // weights after the bites.
            List<(ItemInfoWeight, float)> before = World.BaitWeights.Select(w => (w, w.Weight)).ToList();
            SuperCreaturesPlugin.RareFishMultiplier.Value = 10f;
            SuperCreaturesPlugin.BossHookMultiplier.Value = 10f;
            Bites("Shark");
            Assert.Equal(before, World.BaitWeights.Select(w => (w, w.Weight)).ToList());
        }
    }

    public class ModMenuTests : GameTest
    {
        public ModMenuTests(GameFixture fixture) : base(fixture) { }

        private static string[] Labels(string page)
        {
            // Lines are trimmed and blank lines dropped, leaving one label for each setting row.
            return page.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
        }

        private static string[] EnglishLabels()
        {
            // The labels are built in the stub menu's own "Section / Key" form, giving the
            // untranslated text for each config key.
            return SuperCreaturesPlugin.Instance.Config.Keys.Select(k => k.Section + " / " + k.Key).ToArray();
        }

        [Fact]
        public void Russian_TranslatesEveryLabelOfThisPluginsPage()
        {
            SuperCreaturesPlugin.SelectedLanguage.Value = ModLanguage.Russian;
            string[] labels = Labels(World.Execute("modmenu"));
            Assert.Equal(19, labels.Length);
            // None of the 19 Russian labels may still match an English label.
            Assert.Empty(labels.Intersect(EnglishLabels()));
            Assert.Contains("4. Рыбалка / Клёв боссов (множитель)", labels);
        }

        [Fact]
        public void English_LeavesTheLabelsAsDrawn()
        {
            Assert.Equal(EnglishLabels(), Labels(World.Execute("modmenu")));
        }

        [Fact]
        public void AnotherModsPage_IsLeftAlone()
        {
            SuperCreaturesPlugin.SelectedLanguage.Value = ModLanguage.Russian;
            // The same ConfigFile is selected under another GUID. Its labels stay English, so
            // translation depends on the GUID and not on the config.
            World.ModMenu.Select("com.example.othermod", SuperCreaturesPlugin.Instance.Config);
            World.ModMenu.RenderSettings();
            // The labels are read straight from the page's TextMeshProUGUI texts, inactive ones
            // included.
            string[] labels = World.ModMenu.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true).Select(l => l.text).ToArray();
            Assert.Equal(EnglishLabels(), labels);
        }
    }
}
