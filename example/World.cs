/*
 * Builds a small game world (a player, eight fish kinds with their bait weights, six slot-machine
 * items, a boat, a held rod with bait, and a menu-mod object) and drives it with typed commands.
 * Execute parses a line and sends it to a helper. Some helpers run frames through
 * PlayerLoop.RunFrame and report what GUI drew and the cursor state. Others call game methods
 * directly, such as CreatureManager.HookItem, GetRandomItem and SlotMachineManager.RollRandom, and
 * describe the result. Items mirrors the entries written into GameInfo's _allItems, so Roll can
 * name the IDs a spin shows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx;
using HarmonyLib;
using HowToFish.ModMenu;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

namespace SuperCreatures.Example
{
    /// <summary>
    /// The host's part: a small game world around the plug-in, which plays the game and the player
    /// from typed commands and tells what comes of each.
    /// </summary>
    public sealed class World
    {
        /// <summary>
        /// Execute returns this for any unknown or malformed command.
        /// </summary>
        public const string Usage =
            "Commands:\n" +
            "  key <KeyCode>      press a key (the menu key is F5) and run one frame\n" +
            "  click <text>       click the overlay's button with that text, in one frame\n" +
            "  slide <n> <value>  set the overlay's n-th slider (from 1, in drawing order), in one frame\n" +
            "  drag <dx> <dy>     drag the overlay's bottom-right corner by dx,dy (three frames)\n" +
            "  move <dx> <dy>     drag the overlay's header by dx,dy (three frames)\n" +
            "  frame              run one frame\n" +
            "  inputs             use each game input once and tell which reached the game\n" +
            "  hook <fish>        a fish of that kind bites the rod\n" +
            "  bite <n>           n bites picked from the bait's weights, counted by kind\n" +
            "  roll               spin the slot machine once\n" +
            "  modmenu            show this plug-in's settings page in the menu mod\n" +
            "  quit               destroy the plug-in and end\n";

        public readonly Player Player;
        public readonly FishingRod Rod;
        /// <summary>The rod's bait weights: what may bite, and how often.</summary>
        public readonly List<ItemInfoWeight> BaitWeights = new List<ItemInfoWeight>();
        /// <summary>
        /// Keyed without regard to case, so "hook bass" finds "Bass".
        /// </summary>
        public readonly Dictionary<string, Creature> Fish = new Dictionary<string, Creature>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Maps each item ID to its prefab. The boat has no entry here; Roll names
        /// SlotMachine.BoatID on its own.
        /// </summary>
        public readonly Dictionary<byte, Item> Items = new Dictionary<byte, Item>();
        public readonly NativeModMenu ModMenu;

        public World()
        {
            // Inputs later fetches these components from the player with GetComponent.
            Player = new GameObject("Player", typeof(Player), typeof(PlayerCamera), typeof(PlayerInventory), typeof(PlayerHolding), typeof(PlayerPunching)).GetComponent<Player>();
            new GameObject("CreatureManager", typeof(CreatureManager));

            // The eight weights add up to 100 (40+30+10+5+5+5+3+2), so without any multiplier each
            // weight is that fish's percent of bites. Kraken and Leviathan are the boss kinds.
            AddFish("Minnow", 1, 40f, BossType.None, 1f);
            AddFish("Bass", 2, 30f, BossType.None, 1f);
            AddFish("Catfish", 3, 10f, BossType.None, 2.5f);
            AddFish("Dripper", 4, 5f, BossType.None, 1f);
            AddFish("Shark", 5, 5f, BossType.None, 1f);
            AddFish("Gar", 6, 5f, BossType.None, 1f);
            AddFish("Kraken", 7, 3f, BossType.MiniBoss, 3f);
            AddFish("Leviathan", 8, 2f, BossType.Boss, 5f);

            // Each ItemSkins call builds a new preset, so no two items share one. The slot patch
            // finds the owner of a forced skin by comparing presets, so this keeps that owner
            // unique. The rod prefab is one of the six slot items.
            FishingRod rodPrefab = AddItem<FishingRod>("Fishing Rod", 20, ItemSkins());
            SlotMachine.AvailableItems = new Item[]
            {
                AddItem<Item>("Knife", 21, ItemSkins()), AddItem<Item>("Sniper Rifle", 22, ItemSkins()), AddItem<Item>("Assault Rifle", 23, ItemSkins()),
                rodPrefab, AddItem<Item>("Shotgun", 24, ItemSkins()), AddItem<Item>("Lantern", 25, ItemSkins())
            };
            Boat boat = new GameObject("Boat", typeof(Boat)).GetComponent<Boat>();
            boat.SkinPreset = Skins("Dinghy", "Rust Bucket", "Racing Stripe", "Camo Hull", "Royal Yacht", "Golden Hull");
            BoatManager.Boat = boat;

            // The player holds a rod with its bait.
            Rod = UnityEngine.Object.Instantiate(rodPrefab);
            // The bait is added to the player's copy of the rod and linked back to it. Hook passes
            // this bait and reads ItemOnBait from it.
            Rod.Bait = Rod.gameObject.AddComponent<Bait>();
            Rod.Bait.FishingRod = Rod;

            ModMenu = new GameObject("ModMenu", typeof(NativeModMenu)).GetComponent<NativeModMenu>();
            // The game has been running a while before the player first presses a key.
            UnityEngine.Time.MoveOn(1f);
        }

        public GameObject PluginObject { get; private set; }

        /// <summary>Loads the plug-in as BepInEx does: a GameObject with the plug-in added.</summary>
        public void LoadPlugin()
        {
            PluginObject = new GameObject("BepInEx_Manager");
            PluginObject.AddComponent<SuperCreaturesPlugin>();
        }

        public void UnloadPlugin()
        {
            // Destroying the object also destroys the plug-in component added in LoadPlugin.
            UnityEngine.Object.Destroy(PluginObject);
        }

        /// <summary>Runs one command; an unknown or malformed one gives the usage.</summary>
        public string Execute(string line)
        {
            // Splits into at most two parts, so the argument keeps its inner spaces. For example,
            // "click Save All" gives arg "Save All".
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0].ToLowerInvariant() : string.Empty;
            string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
            // Numeric commands split the argument again. For example, "slide 2 0.5" gives args
            // ["2", "0.5"].
            string[] args = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (command)
            {
                case "key":
                    KeyCode key;
                    // Enum.TryParse also accepts a number such as "999", and IsDefined rejects any
                    // number that is not a named KeyCode. A name like "f5" parses because case is
                    // ignored.
                    if (Enum.TryParse(arg, true, out key) && Enum.IsDefined(typeof(KeyCode), key)) return Frame(new[] { key }, null);
                    break;
                case "click":
                    if (arg.Length == 0) break;
                    // A frame runs only when a button with that text was found.
                    return GUI.Click(arg) ? Frame(null, null) : "No button on the overlay reads \"" + arg + "\".\n";
                case "slide":
                    int number;
                    float value;
                    // Slider numbers start at 1, so 0 and negative numbers give the usage.
                    if (args.Length != 2 || !int.TryParse(args[0], out number) || number < 1 || !TryParse(args[1], out value)) break;
                    GUI.SetSlider(number, value);
                    return Frame(null, null);
                case "drag":
                    float dx, dy;
                    // Grabs 12 px in from the bottom-right corner. A window at (100,50) of size
                    // 300x200 is grabbed at (388,238).
                    if (args.Length == 2 && TryParse(args[0], out dx) && TryParse(args[1], out dy)) return Drag(window => new Vector2(window.x + window.width - 12f, window.y + window.height - 12f), dx, dy);
                    break;
                case "move":
                    // Grabs the header 100 px right of the window's left edge and 20 px below its
                    // top.
                    if (args.Length == 2 && TryParse(args[0], out dx) && TryParse(args[1], out dy)) return Drag(window => new Vector2(window.x + 100f, window.y + 20f), dx, dy);
                    break;
                case "frame":
                    if (arg.Length == 0) return Frame(null, null);
                    break;
                case "inputs":
                    if (arg.Length == 0) return Inputs();
                    break;
                case "hook":
                    // No argument check here; Hook lists the fish kinds for an unknown or empty
                    // kind.
                    return Hook(arg);
                case "bite":
                    int count;
                    if (int.TryParse(arg, out count) && count > 0) return Bite(count);
                    break;
                case "roll":
                    if (arg.Length == 0) return Roll();
                    break;
                case "modmenu":
                    if (arg.Length == 0) return ShowModMenu();
                    break;
            }
            // Every command that fails its argument check breaks out of the switch to here.
            return Usage;
        }

        private static bool TryParse(string text, out float value)
        {
            // Parses with the invariant culture, so "0.5" reads the same under any system locale.
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>Runs one frame, and tells what the overlay drew and the cursor's state.</summary>
        private string Frame(IEnumerable<KeyCode> pressed, UnityEngine.Event guiEvent)
        {
            PlayerLoop.RunFrame(pressed, guiEvent);
            StringBuilder text = new StringBuilder();
            foreach (string drawn in GUI.LastFrame) text.AppendLine("  " + drawn);
            text.AppendLine(string.Format("Cursor: {0}, {1}", Cursor.visible ? "visible" : "hidden", Cursor.lockState));
            return text.ToString();
        }

        /// <summary>Presses the mouse at the overlay's point that grab picks, drags it by dx,dy and lets go.</summary>
        private string Drag(Func<Rect, Vector2> grab, float dx, float dy)
        {
            // LastWindow is null when no overlay was drawn in the last frame.
            if (GUI.LastWindow == null) return "The overlay is closed.\n";
            Vector2 from = grab(GUI.LastWindow.Value);
            Vector2 to = from + new Vector2(dx, dy);
            // The three frames run in order, left to right: press at the grab point, drag to the
            // point moved by dx,dy, release there. Their reports are joined into one.
            return Frame(null, new UnityEngine.Event(EventType.MouseDown, from))
                + Frame(null, new UnityEngine.Event(EventType.MouseDrag, to))
                + Frame(null, new UnityEngine.Event(EventType.MouseUp, to));
        }

        private string Inputs()
        {
            // One default context is shared by every input call.
            InputAction.CallbackContext context = new InputAction.CallbackContext();
            Dictionary<string, Action> inputs = new Dictionary<string, Action>
            {
                { "PlayerCamera.MouseInput", () => Player.GetComponent<PlayerCamera>().MouseInput() },
                { "PlayerInventory.ScrollSlotInput", () => Player.GetComponent<PlayerInventory>().ScrollSlotInput(context) },
                { "PlayerHolding.PrimaryInput", () => Player.GetComponent<PlayerHolding>().PrimaryInput(context) },
                { "PlayerHolding.SecondaryInput", () => Player.GetComponent<PlayerHolding>().SecondaryInput(context) },
                { "PlayerPunching.PunchInput", () => Player.GetComponent<PlayerPunching>().PunchInput(context) },
                { "FishingRod.PrimaryInput", () => Rod.PrimaryInput(context) },
                { "FishingRod.SecondaryInput", () => Rod.SecondaryInput(context) }
            };
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, Action> input in inputs)
            {
                // Cleared before each call, so a name recorded by an earlier input cannot mark
                // this one.
                GameInputs.Ran.Clear();
                input.Value();
                // An input counts as reaching the game only when GameInputs.Ran holds the same
                // name as its key.
                text.AppendLine(string.Format("{0}: {1}", input.Key, GameInputs.Ran.Contains(input.Key) ? "reached the game" : "blocked"));
            }
            return text.ToString();
        }

        /// <summary>A fish of that kind bites the rod through the game's CreatureManager.HookItem.</summary>
        private string Hook(string kind)
        {
            Creature prefab;
            if (!Fish.TryGetValue(kind, out prefab)) return "Fish kinds: " + string.Join(", ", Fish.Keys) + "\n";
            // Calls the game's method through reflection, with the rod's bait as the target.
            AccessTools.Method(typeof(CreatureManager), "HookItem").Invoke(CreatureManager.Instance, new object[] { prefab, Rod.Bait });
            // Reads back what HookItem put on the bait, taking it to be a Creature.
            Creature hooked = (Creature)Rod.Bait.ItemOnBait;
            return string.Format("Hooked a {0}: {1}\n", prefab.GetName(), hooked.IsDrip ? "drip (super creature)" : "plain");
        }

        private string Bite(int count)
        {
            // Every kind starts at 0, so kinds that never bite still show. Counts are keyed by
            // name in BaitWeights order.
            Dictionary<string, int> caught = BaitWeights.ToDictionary(w => w.Fishable.ItemToSpawn.GetName(), w => 0);
            // Goes through whatever patch sits on GetRandomItem. With a rare multiplier of 2, the
            // three rare fish weigh 10 each and the total is 115.
            for (int i = 0; i < count; i++) caught[CreatureManager.Instance.GetRandomItem(Vector3.zero, BaitWeights).ItemToSpawn.GetName()]++;
            return string.Concat(caught.Select(c => string.Format("  {0}: {1}\n", c.Key, c.Value)));
        }

        private string Roll()
        {
            // The spin's result is read back from SlotMachine's Shown fields, whether the game or
            // a patch produced it.
            SlotMachineManager.RollRandom(Player);
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < SlotMachine.ShownItemIDs.Length; i++)
            {
                byte id = SlotMachine.ShownItemIDs[i];
                // The boat's ID has no entry in Items, so it is named directly.
                string itemName = id == SlotMachine.BoatID ? "Boat" : Items[id].GetName();
                // The skin index picks from the six skins of the item's or the boat's preset.
                ItemSkin skin = (id == SlotMachine.BoatID ? BoatManager.Boat.SkinPreset : Items[id].SkinPreset).Skins[SlotMachine.ShownItemSkins[i]];
                // The slot number is right-aligned to two places. ShownRolled marks the won slot.
                text.AppendLine(string.Format("  {0,2}. {1} - {2} ({3}){4}", i + 1, itemName, skin.Name, skin.Rarity, i == SlotMachine.ShownRolled ? "  <- won" : string.Empty));
            }
            return text.ToString();
        }

        /// <summary>The menu mod shows this plug-in's settings page.</summary>
        private string ShowModMenu()
        {
            BepInPlugin info = typeof(SuperCreaturesPlugin).GetCustomAttribute<BepInPlugin>();
            // Selects the page by the plug-in's GUID, with the Config taken from
            // SuperCreaturesPlugin.Instance.
            ModMenu.Select(info.GUID, SuperCreaturesPlugin.Instance.Config);
            ModMenu.RenderSettings();
            // Passing true also collects labels on inactive children.
            return string.Concat(ModMenu.GetComponentsInChildren<TextMeshProUGUI>(true).Select(label => "  " + label.text + "\n"));
        }

        private void AddFish(string kind, byte id, float weight, BossType bossType, float bossHpMultiplier)
        {
            // Fish get no skin preset.
            Creature fish = AddItem<Creature>(kind, id, null);
            fish.BossType = bossType;
            fish.BossHpMultiplier = bossHpMultiplier;
            Fish[kind] = fish;
            // Each fish's weight is added in AddFish call order, which is the order Bite reports.
            BaitWeights.Add(new ItemInfoWeight(new Fishable { ItemToSpawn = fish }, weight));
        }

        /// <summary>An item prefab, known to GameInfo, as the game's item database knows it.</summary>
        private T AddItem<T>(string itemName, byte id, SkinPreset skins) where T : Item
        {
            // The ID and preset are set before the item is registered in both maps.
            T item = new GameObject(itemName).AddComponent<T>();
            item.ID = id;
            item.SkinPreset = skins;
            // A repeated ID overwrites the earlier item, both here and in GameInfo's _allItems
            // below.
            Items[id] = item;
            ((Dictionary<byte, Item>)AccessTools.Field(typeof(GameInfo), "_allItems").GetValue(null))[id] = item;
            return item;
        }

        private static SkinPreset ItemSkins()
        {
            return Skins("Classic", "Worn", "Camo", "Frost", "Golden", "Dragon");
        }

        /// <summary>Six named skins: two Common, two Rare, two Legendary.</summary>
        private static SkinPreset Skins(params string[] names)
        {
            // i / 2 pairs the names: 0,1 give Common, 2,3 give Common+1, and 4,5 give Common+2.
            // For example, "Golden" at index 4 gets Common+2.
            return new SkinPreset(names.Select((n, i) => new ItemSkin { Name = n, Rarity = Rarity.Common + i / 2 }).ToArray());
        }
    }
}
