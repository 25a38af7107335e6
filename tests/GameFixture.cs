using System;
using System.IO;
using BepInEx;
using SuperCreatures.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SuperCreatures.Tests
{
    /// <summary>
    /// The example's world with the plug-in loaded, once for all tests: its settings and patches are
    /// global, so the tests run one at a time. A value out of range is saved in the .cfg before loading.
    /// </summary>
    public sealed class GameFixture
    {
        public readonly World World = new World();
        public readonly string LoadLog;
        public readonly string LoadedConfig;

        public GameFixture()
        {
            Directory.CreateDirectory(Paths.ConfigPath);
            File.WriteAllText(Path.Combine(Paths.ConfigPath, "com.howToFish.supercreatures.cfg"), "[2. Super Creatures (Drip)]\nSuperCreatureChance = 250\n");
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try { World.LoadPlugin(); }
            finally { Console.SetOut(console); }
            LoadLog = log.ToString();
            LoadedConfig = File.ReadAllText(SuperCreaturesPlugin.Instance.Config.ConfigFilePath);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    /// <summary>
    /// Each test starts with every setting at its default (by the overlay's Reset), the overlay
    /// closed, the boat in the slot machine and the random numbers seeded.
    /// </summary>
    [Collection("Game")]
    public abstract class GameTest
    {
        protected readonly GameFixture Fixture;
        protected readonly World World;

        protected GameTest(GameFixture fixture)
        {
            Fixture = fixture;
            World = fixture.World;
            SuperCreaturesPlugin.SelectedLanguage.Value = ModLanguage.English;
            SuperCreaturesPlugin.Instance.SetMenuOpen(true);
            World.Execute("frame");
            World.Execute("click General");
            World.Execute("click Reset All Settings to Default");
            SuperCreaturesPlugin.Instance.SetMenuOpen(false);
            SlotMachine.ExcludeBoat = false;
            UnityEngine.Random.InitState(7);
        }

        /// <summary>Opens the overlay as the player does: past the debounce, the menu key.</summary>
        protected string Open()
        {
            UnityEngine.Time.MoveOn(1f);
            return World.Execute("key F5");
        }
    }
}
