/*
 * Tests of loading, the overlay window and its controls, game input blocking, and unloading. Most
 * tests open the overlay through Open, which moves time past the debounce and presses the menu
 * key. They then act with World.Execute commands and check the output text, the settings values or
 * the .cfg file. The overlay is shared between tests, so a test that moves the window or unloads
 * the plug-in puts it back in a finally block.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace SuperCreatures.Tests
{
    public class LoadingTests : GameTest
    {
        public LoadingTests(GameFixture fixture) : base(fixture) { }

        [Fact]
        public void Load_BindsDefaults_ClampsSavedValue_AndLogs()
        {
            // The log is the console output captured by the fixture while the plug-in loaded.
            Assert.Contains("[Info   :SuperCreatures] SuperCreatures v1.0.3 initialized.", Fixture.LoadLog);
            string[] expected =
            {
                "Language = English", "MenuKey = F5", "Enabled = True", "SuperCreatureChance = 100", "AlwaysSuper = False",
                "AllowBosses = False", "ItemFilter = All", "SpecificSkinIndex = -1", "SlotLegendaryChance = 50",
                "SlotRareChance = 30", "SlotAlwaysLegendary = False", "FishingRodWeight = 1", "BoatWeight = 1",
                "RareFishMultiplier = 2", "BossHookMultiplier = 1"
            };
            // The fixture saved SuperCreatureChance = 250 before loading, so "= 100" here shows
            // the saved value clamped to its 0–100 range and not replaced by the default of 50.
            foreach (string line in expected) Assert.Contains(line, Fixture.LoadedConfig);
        }
    }

    public class OverlayTests : GameTest
    {
        public OverlayTests(GameFixture fixture) : base(fixture) { }

        [Fact]
        public void MenuKey_Opens_IgnoresQuickSecondPress_AndXCloses()
        {
            // Opening frees the cursor: it becomes visible with no lock.
            Assert.Contains("Cursor: visible, None", Open());
            Assert.True(SuperCreaturesPlugin.IsMenuOpen);

            // Pressing again without moving time falls inside the debounce and is ignored.
            World.Execute("key F5");
            Assert.True(SuperCreaturesPlugin.IsMenuOpen);

            // The X button closes the overlay and locks and hides the cursor again.
            Assert.Contains("Cursor: hidden, Locked", World.Execute("click X"));
            Assert.False(SuperCreaturesPlugin.IsMenuOpen);

            Time.MoveOn(1f);
            World.Execute("key F5");
            Time.MoveOn(1f);
            World.Execute("key F5");
            // Two presses one second apart open and then close the overlay, which ends closed.
            Assert.False(SuperCreaturesPlugin.IsMenuOpen);
        }

        [Fact]
        public void Tabs_SwitchTheCardShown()
        {
            Open();
            Assert.Contains("ITEM REEL FILTER", World.Execute("click Slot Machine"));
            Assert.Contains("FISHING MULTIPLIERS", World.Execute("click Fishing"));
            string general = World.Execute("click General");
            Assert.Contains("GENERAL SETTINGS", general);
            // Only one card is shown at a time: the General page has no fishing heading.
            Assert.DoesNotContain("FISHING MULTIPLIERS", general);
            Assert.Contains("SUPER CREATURES (DRIP)", World.Execute("click Drip Fish"));
        }

        [Fact]
        public void ToggleAndSlider_SetTheirSettings_AndTheCfg()
        {
            Open();
            World.Execute("click Drip Fish");
            // The toggle's label shows [v] once it is on.
            Assert.Contains("[v] 100% Super Fish Guaranteed", World.Execute("click Guarantee 100% Super Fish"));
            Assert.True(SuperCreaturesPlugin.AlwaysSuper.Value);

            // A slider position of 75.9 is stored as 75, truncated and not rounded.
            Assert.Contains("Slider 1: 75 (0-100)", World.Execute("slide 1 75.9"));
            Assert.Equal(75, SuperCreaturesPlugin.SuperCreatureChance.Value);

            // The .cfg file already holds both values without an explicit save.
            string cfg = File.ReadAllText(SuperCreaturesPlugin.Instance.Config.ConfigFilePath);
            Assert.Contains("AlwaysSuper = True", cfg);
            Assert.Contains("SuperCreatureChance = 75", cfg);
        }

        [Fact]
        public void FilterArrows_Wrap()
        {
            Open();
            World.Execute("click Slot Machine");
            // The < arrow wraps from All to BoatsOnly, and > wraps back from BoatsOnly to All.
            Assert.Contains("Box: BOAT SKINS ONLY", World.Execute("click <"));
            Assert.Equal(SlotItemFilter.BoatsOnly, SuperCreaturesPlugin.ItemFilter.Value);
            Assert.Contains("Box: ALL ITEMS", World.Execute("click >"));
            Assert.Equal(SlotItemFilter.All, SuperCreaturesPlugin.ItemFilter.Value);
        }

        [Fact]
        public void LanguageButton_SwitchesTheLabels()
        {
            Open();
            // The EN button switches to Russian: the button then reads RU and the tabs show
            // Russian names.
            string russian = World.Execute("click EN");
            Assert.Contains("Button: RU", russian);
            Assert.Contains("Button: Супер-рыбы", russian);
            Assert.Contains("Button: Drip Fish", World.Execute("click RU"));
            Assert.Equal(ModLanguage.English, SuperCreaturesPlugin.SelectedLanguage.Value);
        }

        [Fact]
        public void Reset_RestoresEveryDefault()
        {
            SuperCreaturesPlugin.SelectedLanguage.Value = ModLanguage.Russian;
            // Every setting is moved off its default, including the menu key and the language.
            SuperCreaturesPlugin.MenuKey.Value = KeyCode.F6;
            SuperCreaturesPlugin.ModEnabled.Value = false;
            SuperCreaturesPlugin.SuperCreatureChance.Value = 3;
            SuperCreaturesPlugin.AlwaysSuper.Value = true;
            SuperCreaturesPlugin.AllowBosses.Value = true;
            SuperCreaturesPlugin.ItemFilter.Value = SlotItemFilter.ShotgunsOnly;
            SuperCreaturesPlugin.SpecificSkinIndex.Value = 4;
            SuperCreaturesPlugin.SlotLegendaryChance.Value = 1;
            SuperCreaturesPlugin.SlotRareChance.Value = 2;
            SuperCreaturesPlugin.SlotAlwaysLegendary.Value = true;
            SuperCreaturesPlugin.FishingRodWeight.Value = 3f;
            SuperCreaturesPlugin.SniperWeight.Value = 3f;
            SuperCreaturesPlugin.KnifeWeight.Value = 3f;
            SuperCreaturesPlugin.ShotgunWeight.Value = 3f;
            SuperCreaturesPlugin.FirearmsWeight.Value = 3f;
            SuperCreaturesPlugin.BoatWeight.Value = 3f;
            SuperCreaturesPlugin.RareFishMultiplier.Value = 9f;
            SuperCreaturesPlugin.BossHookMultiplier.Value = 9f;

            Time.MoveOn(1f);
            // The overlay has to open with F6 and be driven through its Russian labels, so the
            // changed key and language are both in effect before the reset.
            World.Execute("key F6");
            World.Execute("click Общие");
            World.Execute("click Сбросить");

            Assert.Equal(ModLanguage.English, SuperCreaturesPlugin.SelectedLanguage.Value);
            Assert.Equal(KeyCode.F5, SuperCreaturesPlugin.MenuKey.Value);
            Assert.True(SuperCreaturesPlugin.ModEnabled.Value);
            // The chance's default is 50, unlike the 100 that loading leaves after clamping the
            // saved 250.
            Assert.Equal(50, SuperCreaturesPlugin.SuperCreatureChance.Value);
            Assert.False(SuperCreaturesPlugin.AlwaysSuper.Value);
            Assert.False(SuperCreaturesPlugin.AllowBosses.Value);
            Assert.Equal(SlotItemFilter.All, SuperCreaturesPlugin.ItemFilter.Value);
            Assert.Equal(-1, SuperCreaturesPlugin.SpecificSkinIndex.Value);
            Assert.Equal(50, SuperCreaturesPlugin.SlotLegendaryChance.Value);
            Assert.Equal(30, SuperCreaturesPlugin.SlotRareChance.Value);
            Assert.False(SuperCreaturesPlugin.SlotAlwaysLegendary.Value);
            Assert.All(new[] { SuperCreaturesPlugin.FishingRodWeight, SuperCreaturesPlugin.SniperWeight, SuperCreaturesPlugin.KnifeWeight, SuperCreaturesPlugin.ShotgunWeight, SuperCreaturesPlugin.FirearmsWeight, SuperCreaturesPlugin.BoatWeight, SuperCreaturesPlugin.BossHookMultiplier },
                entry => Assert.Equal(1f, entry.Value));
            Assert.Equal(2f, SuperCreaturesPlugin.RareFishMultiplier.Value);
        }

        [Fact]
        public void CornerDrag_Resizes_NeverBelowTheMinimum()
        {
            Open();
            Assert.Contains("Window: x=30 y=30 width=700 height=670", World.Execute("drag 100 50"));
            // Shrinking by 1000 in each direction stops at the minimum size of 500 by 420 and
            // keeps the position.
            Assert.Contains("Window: x=30 y=30 width=500 height=420", World.Execute("drag -1000 -1000"));
        }

        [Fact]
        public void HeaderDrag_Moves_KeepingSize_AndStaysOnScreen()
        {
            Open();
            // GUI.LastWindow holds the rectangle of the last window drawn, so it serves as the
            // starting point.
            Rect start = GUI.LastWindow.Value;
            try
            {
                Assert.Contains(Window(start.x + 200f, start.y + 100f, start), World.Execute("move 200 100"));
                // A move of 5000 and -5000 overshoots. x stops at 1920 minus the width and y at 0,
                // and the size stays the same.
                Assert.Contains(Window(1920f - start.width, 0f, start), World.Execute("move 5000 -5000"));
            }
            finally
            {
                // Back to where the other tests expect it.
                Rect moved = GUI.LastWindow.Value;
                // Moving by the difference from the start puts the window back. Invariant culture
                // keeps a dot as the decimal mark for the command's parsing.
                World.Execute(string.Format(CultureInfo.InvariantCulture, "move {0} {1}", start.x - moved.x, start.y - moved.y));
            }
        }

        private static string Window(float x, float y, Rect size)
        {
            // The numbers are formatted with invariant culture to match the overlay's output text.
            return string.Format(CultureInfo.InvariantCulture, "Window: x={0} y={1} width={2} height={3}", x, y, size.width, size.height);
        }
    }

    public class InputBlockingTests : GameTest
    {
        public InputBlockingTests(GameFixture fixture) : base(fixture) { }

        [Fact]
        public void GameInputs_AreBlockedWhileOpen_AndRunWhileClosed()
        {
            string closed = World.Execute("inputs");
            // While the overlay is closed, all seven game inputs reach the game. While it is open,
            // all seven are blocked.
            Assert.Equal(7, closed.Split('\n').Count(l => l.EndsWith(": reached the game")));

            Open();
            string open = World.Execute("inputs");
            Assert.Equal(7, open.Split('\n').Count(l => l.EndsWith(": blocked")));
        }

        [Fact]
        public void Cursor_StaysFreeWhileOpen()
        {
            Open();
            // The game's camera captures the cursor in its Update, and the game may ask for it too.
            PlayerCamera.ToggleMouse(false);
            // The camera's Update is sent by message after ToggleMouse(false), yet the cursor is
            // still free.
            World.Player.gameObject.SendMessage("Update");
            Assert.True(Cursor.visible);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
        }
    }

    public class UnloadingTests : GameTest
    {
        public UnloadingTests(GameFixture fixture) : base(fixture) { }

        [Fact]
        public void DestroyedPlugin_LeavesTheGameUnpatched()
        {
            Open();
            // The plug-in is unloaded while the overlay is open. Inputs must no longer be blocked,
            // and a frame must lock the cursor again.
            World.UnloadPlugin();
            try
            {
                Assert.DoesNotContain("blocked", World.Execute("inputs"));
                Assert.Contains("Cursor: hidden, Locked", World.Execute("frame"));
            }
            finally
            {
                // Reloading in finally leaves the shared fixture with the plug-in loaded for the
                // tests that follow.
                World.LoadPlugin();
            }
        }
    }
}
