/*
 * Registers a BepInEx plugin that binds its settings as static config entries, applies the Harmony
 * patches found in its assembly, and, when a mod-menu assembly is loaded, attaches a postfix to
 * that menu's settings renderer. It also draws its own IMGUI overlay window, which edits the same
 * config entries directly. A hotkey read in Update opens or closes the window. OnGUI then handles
 * corner resizing and screen clamping before DrawMenuWindow lays out the header, the four tabs and
 * the footer. Awake must run first: it sets Instance, which Log depends on, and binds every entry
 * before the menu or the patches read them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using UnityEngine.InputSystem;

namespace SuperCreatures
{
    /// <summary>
    /// The soft dependency lets this plugin load whether or not the mod menu is installed. When the
    /// mod menu is present, BepInEx loads it first, so its types can be found by TryPatchModMenu
    /// during Awake.
    /// </summary>
    [BepInPlugin(PluginInfo.GUID, PluginInfo.NAME, PluginInfo.VERSION)]
    [BepInDependency("community.howtofish.modmenu", BepInDependency.DependencyFlags.SoftDependency)]
    public class SuperCreaturesPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Kept so that OnDestroy can remove the patches that PatchAll applied under the plugin
        /// GUID.
        /// </summary>
        private Harmony _harmony;

        /// <summary>
        /// Assigned as the first step of Awake. Until then, Log returns null and IsMenuOpen returns
        /// false.
        /// </summary>
        public static SuperCreaturesPlugin Instance { get; private set; }

        /// <summary>
        /// Gives static code access to the plugin's logger. It is null before Awake, which is why
        /// OnGUI and DrawMenuWindow check it before logging.
        /// </summary>
        public static ManualLogSource Log
        {
            get { return Instance != null ? Instance.Logger : null; }
        }

        // Config
        public static ConfigEntry<ModLanguage> SelectedLanguage { get; private set; }
        /// <summary>
        /// Stored as a legacy KeyCode. IsHotkeyPressed translates it to an Input System key by name
        /// and also checks it through the legacy Input class.
        /// </summary>
        public static ConfigEntry<KeyCode> MenuKey { get; private set; }
        /// <summary>
        /// Master switch. In this file it is only shown and toggled on the General tab and reset to
        /// true by the reset button.
        /// </summary>
        public static ConfigEntry<bool> ModEnabled { get; private set; }

        // Super Creature settings
        public static ConfigEntry<int> SuperCreatureChance { get; private set; }
        /// <summary>
        /// While true, the menu shows the chance as 100%. The slider still edits the stored
        /// SuperCreatureChance underneath.
        /// </summary>
        public static ConfigEntry<bool> AlwaysSuper { get; private set; }
        public static ConfigEntry<bool> AllowBosses { get; private set; }

        // Slot Machine settings
        public static ConfigEntry<SlotItemFilter> ItemFilter { get; private set; }
        /// <summary>
        /// A value of -1 means off. A value of 0 or more is a position in the Skins list of the
        /// preset returned by GetSamplePresetForFilter. The config range is -1..30, but the menu's
        /// fallback slider only covers 0..20.
        /// </summary>
        public static ConfigEntry<int> SpecificSkinIndex { get; private set; }
        /// <summary>
        /// The Legendary and Rare chances are separate percentages. The menu does not limit their
        /// sum, so 50 and 30 (the defaults) or 100 and 100 can both be stored.
        /// </summary>
        public static ConfigEntry<int> SlotLegendaryChance { get; private set; }
        public static ConfigEntry<int> SlotRareChance { get; private set; }
        public static ConfigEntry<bool> SlotAlwaysLegendary { get; private set; }
        /// <summary>
        /// Category weights are limited to 0..10. The menu rounds each one to a single decimal
        /// place.
        /// </summary>
        public static ConfigEntry<float> FishingRodWeight { get; private set; }
        public static ConfigEntry<float> SniperWeight { get; private set; }
        public static ConfigEntry<float> KnifeWeight { get; private set; }
        public static ConfigEntry<float> ShotgunWeight { get; private set; }
        public static ConfigEntry<float> FirearmsWeight { get; private set; }
        public static ConfigEntry<float> BoatWeight { get; private set; }

        // Fishing settings
        public static ConfigEntry<float> RareFishMultiplier { get; private set; }
        /// <summary>
        /// Both fishing multipliers have a lower bound of 1.0, so the config and the menu slider
        /// cannot set either below 1x.
        /// </summary>
        public static ConfigEntry<float> BossHookMultiplier { get; private set; }

        /// <summary>
        /// A static view of the instance flag, so code without a plugin reference can ask whether
        /// the overlay is showing.
        /// </summary>
        public static bool IsMenuOpen
        {
            get { return Instance != null && Instance._showMenu; }
        }

        /// <summary>
        /// Returns false while SelectedLanguage is still unbound, so T returns English text before
        /// Awake.
        /// </summary>
        public static bool IsRussian
        {
            get { return SelectedLanguage != null && SelectedLanguage.Value == ModLanguage.Russian; }
        }

        /// <summary>
        /// Picks the string for the current language. For example, T("General", "Общие") gives
        /// "Общие" when Russian is selected. Both arguments are evaluated before the call, so any
        /// formatting inside them runs in either language.
        /// </summary>
        public static string T(string en, string ru)
        {
            return IsRussian ? ru : en;
        }

        /// <summary>
        /// The order of steps matters. Instance comes first because Log reads it at the end. The
        /// config entries are bound before the patches are applied and before any menu drawing
        /// reads them.
        /// </summary>
        private void Awake()
        {
            Instance = this;

            // Bind returns the value saved in this plugin's config file when one exists, and
            // creates the entry with the given default otherwise.
            SelectedLanguage = Config.Bind("0. System & Interface", "Language", ModLanguage.English, "Mod language (English or Russian).");
            MenuKey = Config.Bind("0. System & Interface", "MenuKey", KeyCode.F5, "Hotkey to toggle the in-game menu.");
            ModEnabled = Config.Bind("1. General", "Enabled", true, "Master toggle for the mod.");

            // Super Creatures
            SuperCreatureChance = Config.Bind("2. Super Creatures (Drip)", "SuperCreatureChance", 50, new ConfigDescription("Chance percentage (0-100%) for caught fish to spawn as Drip variants.", new AcceptableValueRange<int>(0, 100)));
            AlwaysSuper = Config.Bind("2. Super Creatures (Drip)", "AlwaysSuper", false, "Forces 100% Drip fish on every catch.");
            AllowBosses = Config.Bind("2. Super Creatures (Drip)", "AllowBosses", false, "Allows bosses to also roll Drip variants.");

            // Slot Machine
            ItemFilter = Config.Bind("3. Slot Machine (Rarities & Items)", "ItemFilter", SlotItemFilter.All, "Filter slot machine items to a specific category.");
            // The range starts at -1 so that the "no forced skin" value fits inside it. Assigning
            // 45 here would be stored as 30.
            SpecificSkinIndex = Config.Bind("3. Slot Machine (Rarities & Items)", "SpecificSkinIndex", -1, new ConfigDescription("Force a specific skin ID (-1 for random rarity rolls).", new AcceptableValueRange<int>(-1, 30)));
            SlotLegendaryChance = Config.Bind("3. Slot Machine (Rarities & Items)", "SlotLegendaryChance", 50, new ConfigDescription("Chance (0-100%) to roll Legendary skins.", new AcceptableValueRange<int>(0, 100)));
            SlotRareChance = Config.Bind("3. Slot Machine (Rarities & Items)", "SlotRareChance", 30, new ConfigDescription("Chance (0-100%) to roll Rare skins.", new AcceptableValueRange<int>(0, 100)));
            SlotAlwaysLegendary = Config.Bind("3. Slot Machine (Rarities & Items)", "SlotAlwaysLegendary", false, "Guarantees a Legendary skin on every spin.");
            FishingRodWeight = Config.Bind("3. Slot Machine (Rarities & Items)", "FishingRodWeight", 1.0f, new ConfigDescription("Weight multiplier for Fishing Rods in the slot machine.", new AcceptableValueRange<float>(0f, 10.0f)));
            SniperWeight = Config.Bind("3. Slot Machine (Rarities & Items)", "SniperWeight", 1.0f, new ConfigDescription("Weight multiplier for Sniper Rifles in the slot machine.", new AcceptableValueRange<float>(0f, 10.0f)));
            KnifeWeight = Config.Bind("3. Slot Machine (Rarities & Items)", "KnifeWeight", 1.0f, new ConfigDescription("Weight multiplier for Knives and Melee weapons.", new AcceptableValueRange<float>(0f, 10.0f)));
            ShotgunWeight = Config.Bind("3. Slot Machine (Rarities & Items)", "ShotgunWeight", 1.0f, new ConfigDescription("Weight multiplier for Shotguns.", new AcceptableValueRange<float>(0f, 10.0f)));
            FirearmsWeight = Config.Bind("3. Slot Machine (Rarities & Items)", "FirearmsWeight", 1.0f, new ConfigDescription("Weight multiplier for other firearms.", new AcceptableValueRange<float>(0f, 10.0f)));
            BoatWeight = Config.Bind("3. Slot Machine (Rarities & Items)", "BoatWeight", 1.0f, new ConfigDescription("Weight multiplier for Boat skins.", new AcceptableValueRange<float>(0f, 10.0f)));

            // Fishing Multipliers
            RareFishMultiplier = Config.Bind("4. Fishing Multipliers", "RareFishMultiplier", 2.0f, new ConfigDescription("Spawn weight multiplier for rare fish.", new AcceptableValueRange<float>(1.0f, 10.0f)));
            BossHookMultiplier = Config.Bind("4. Fishing Multipliers", "BossHookMultiplier", 1.0f, new ConfigDescription("Hook multiplier for Bosses.", new AcceptableValueRange<float>(1.0f, 10.0f)));

            // UnpatchSelf in OnDestroy removes only the patches registered under this ID.
            _harmony = new Harmony(PluginInfo.GUID);
            // With no argument, PatchAll scans this assembly for Harmony patch classes and applies
            // each of them under the plugin GUID.
            _harmony.PatchAll();

            // Patch ModMenu if it's installed
            TryPatchModMenu();

            // Log is usable here because Instance was assigned at the start of Awake.
            Log.LogInfo(string.Format("{0} v{1} initialized.", PluginInfo.NAME, PluginInfo.VERSION));
        }

        /// <summary>
        /// Finds the mod menu's type by assembly-qualified name and patches its RenderSettings
        /// method with RenderSettings_Postfix from ModMenuLivePatch. It uses its own Harmony ID, so
        /// _harmony.UnpatchSelf in OnDestroy leaves this postfix in place.
        /// </summary>
        public static void TryPatchModMenu()
        {
            // The tried flag is set before the attempt. After the first call, later calls return
            // at once, even if the type was missing or patching threw.
            if (_modMenuPatched || _triedModMenuPatch) return;
            _triedModMenuPatch = true;
            try
            {
                // Try to find and patch NativeModMenu.RenderSettings
                Type modMenuType = Type.GetType("HowToFish.ModMenu.NativeModMenu, HowToFish.ModMenu")
                    ?? Type.GetType("HowToFish.ModMenu.NativeModMenu, ModMenu");
                if (modMenuType != null)
                {
                    MethodInfo original = AccessTools.Method(modMenuType, "RenderSettings");
                    MethodInfo postfix = AccessTools.Method(typeof(ModMenuLivePatch), "RenderSettings_Postfix");
                    // Both methods must resolve. If either name is not found, nothing is patched
                    // and _modMenuPatched stays false.
                    if (original != null && postfix != null)
                    {
                        Harmony mmHarmony = new Harmony("com.howToFish.supercreatures.modmenu");
                        mmHarmony.Patch(original, postfix: new HarmonyMethod(postfix));
                        _modMenuPatched = true;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The single flag that OnGUI checks before drawing, and that Update checks to keep the
        /// cursor unlocked.
        /// </summary>
        private bool _showMenu = false;
        private static bool _modMenuPatched = false;
        private static bool _triedModMenuPatch = false;
        /// <summary>
        /// The starting window is 600×620 at (30, 30). OnGUI keeps it inside the screen and, while
        /// resizing, at least 500×420.
        /// </summary>
        private Rect _windowRect = new Rect(30f, 30f, 600f, 620f);
        private int _currentTab = 0;
        private Texture2D _modIcon;

        /// <summary>
        /// The mouse position and window size captured when the resize grip is pressed. The new
        /// size equals the starting size plus how far the mouse has moved since then.
        /// </summary>
        private Vector2 _resizeStartMouse;
        private Vector2 _resizeStartSize;
        private bool _isResizing = false;

        // Premium UI Styling Textures
        private Texture2D _winBgTex;
        private Texture2D _cardBgTex;
        private Texture2D _btnNormalTex;
        private Texture2D _btnHoverTex;
        private Texture2D _btnActiveTex;
        private Texture2D _tabNormalTex;
        private Texture2D _tabActiveTex;
        private Texture2D _accentBadgeTex;
        private Texture2D _legendaryBadgeTex;
        private Texture2D _rareBadgeTex;
        private Texture2D _selectedSkinTex;
        private Texture2D _scrollBgTex;
        private Texture2D _scrollThumbTex;
        private Texture2D _scrollThumbHoverTex;

        // GUI Styles
        private GUIStyle _winStyle;
        private GUIStyle _cardStyle;
        private GUIStyle _titleStyle;
        private GUIStyle _subTitleStyle;
        private GUIStyle _tabStyle;
        private GUIStyle _tabActiveStyle;
        private GUIStyle _labelStyle;
        private GUIStyle _sectionHeaderStyle;
        private GUIStyle _btnStyle;
        private GUIStyle _toggleActiveStyle;
        private GUIStyle _toggleInactiveStyle;
        private GUIStyle _badgeStyle;
        private GUIStyle _gripStyle;
        private GUIStyle _scrollBarStyle;
        private GUIStyle _scrollThumbStyle;
        private GUIStyle _skinBtnStyle;
        private GUIStyle _skinSelectedBtnStyle;
        /// <summary>
        /// _scrollPos is shared by all four tabs, so switching tabs keeps the same offset.
        /// _skinScrollPos belongs only to the skin list.
        /// </summary>
        private Vector2 _scrollPos;
        private Vector2 _skinScrollPos;

        /// <summary>
        /// Opening shows and frees the cursor. Closing hides it and locks it to the window. The
        /// PlayerCamera call sits in its own empty catch, so an exception there does not stop the
        /// cursor update.
        /// </summary>
        public void SetMenuOpen(bool open)
        {
            _showMenu = open;
            try { PlayerCamera.ToggleMouse(open); } catch { }
            if (open)
            {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }
            else
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
        }

        /// <summary>
        /// Builds a w×h texture with a solid frame bWidth pixels thick. For 8×8 with bWidth 1, rows
        /// and columns 0 and 7 take the border color: 28 border pixels around 36 inner pixels. With
        /// bWidth 2, the inner area shrinks to 4×4 (16 pixels) and the border takes 48.
        /// </summary>
        private Texture2D MakeTex(int w, int h, Color bg, Color border, int bWidth)
        {
            Texture2D tex = new Texture2D(w, h);
            Color[] pixels = new Color[w * h];
            for (int py = 0; py < h; py++)
            {
                for (int px = 0; px < w; px++)
                {
                    bool isBorder = px < bWidth || px >= w - bWidth || py < bWidth || py >= h - bWidth;
                    // The index py * w + px fills the array row by row, which is the layout
                    // SetPixels expects.
                    pixels[py * w + px] = isBorder ? border : bg;
                }
            }
            tex.SetPixels(pixels);
            // Apply uploads the pixel data to the GPU. Without it, GUI drawing would not show the
            // colors set above.
            tex.Apply();
            return tex;
        }

        /// <summary>
        /// Same as MakeTex but without a border, used for the pressed-button and scrollbar-track
        /// fills.
        /// </summary>
        private Texture2D MakeSolid(int w, int h, Color col)
        {
            Color[] pixels = new Color[w * h];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = col;
            Texture2D tex = new Texture2D(w, h);
            tex.SetPixels(pixels);
            tex.Apply();
            return tex;
        }

        /// <summary>
        /// Reads icon.png from the folder of this plugin's DLL. The 2×2 texture is only a
        /// placeholder: LoadImage resizes it to match the PNG. If the file is missing or fails to
        /// load, _modIcon stays null and the header draws no icon.
        /// </summary>
        private void LoadIcon()
        {
            if (_modIcon != null) return;
            try
            {
                string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string iconPath = Path.Combine(dir, "icon.png");
                if (File.Exists(iconPath))
                {
                    _modIcon = new Texture2D(2, 2);
                    ImageConversion.LoadImage(_modIcon, File.ReadAllBytes(iconPath));
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs on each OnGUI call but only does work once. All textures are made first because the
        /// styles below reference them. Derived styles are copied at construction, so _tabStyle
        /// takes _btnStyle's settings as they stand at that point, and _tabActiveStyle copies
        /// _tabStyle in turn.
        /// </summary>
        private void InitStyles()
        {
            if (_winBgTex != null) return;

            LoadIcon();

            // Dark Slate, Crystal Blue & Teal Theme
            Color winBg = new Color(0.04f, 0.05f, 0.07f, 0.98f);
            Color winBorder = new Color(0.08f, 0.10f, 0.13f, 1.0f);
            Color winDarkBorder = new Color(0.18f, 0.22f, 0.28f, 1.0f);

            Color crystalBlueAccent = new Color(0.15f, 0.65f, 0.95f, 1.0f);
            Color cardBg = new Color(0.11f, 0.14f, 0.18f, 1.0f);
            Color cardHover = new Color(0.16f, 0.20f, 0.26f, 1.0f);
            Color deepTeal = new Color(0.12f, 0.55f, 0.35f, 1.0f);
            Color goldenAmber = new Color(0.95f, 0.70f, 0.15f, 1.0f);
            Color rarePurple = new Color(0.65f, 0.35f, 0.95f, 1.0f);

            _winBgTex = MakeTex(8, 8, winBg, winDarkBorder, 1);
            _cardBgTex = MakeTex(8, 8, winBorder, new Color(0.14f, 0.17f, 0.22f, 1.0f), 1);
            _btnNormalTex = MakeTex(8, 8, cardBg, winDarkBorder, 1);
            _btnHoverTex = MakeTex(8, 8, cardHover, crystalBlueAccent, 1);
            _btnActiveTex = MakeSolid(4, 4, crystalBlueAccent);
            _tabNormalTex = MakeTex(8, 8, new Color(0.07f, 0.09f, 0.11f, 1.0f), new Color(0.14f, 0.17f, 0.22f, 1.0f), 1);
            _tabActiveTex = MakeTex(8, 8, new Color(0.08f, 0.18f, 0.28f, 1.0f), crystalBlueAccent, 1);
            _accentBadgeTex = MakeTex(8, 8, new Color(0.07f, 0.15f, 0.24f, 1.0f), crystalBlueAccent, 1);
            _legendaryBadgeTex = MakeTex(8, 8, new Color(0.25f, 0.18f, 0.05f, 1.0f), goldenAmber, 1);
            _rareBadgeTex = MakeTex(8, 8, new Color(0.18f, 0.08f, 0.26f, 1.0f), rarePurple, 1);
            _selectedSkinTex = MakeTex(8, 8, new Color(0.10f, 0.28f, 0.20f, 1.0f), new Color(0.30f, 0.95f, 0.60f, 1.0f), 2);
            _scrollBgTex = MakeSolid(4, 4, new Color(0.04f, 0.05f, 0.07f, 0.95f));
            _scrollThumbTex = MakeTex(6, 6, winDarkBorder, new Color(0.24f, 0.30f, 0.38f, 1.0f), 1);
            _scrollThumbHoverTex = MakeTex(6, 6, crystalBlueAccent, new Color(0.30f, 0.75f, 1.0f, 1.0f), 1);

            _winStyle = new GUIStyle(GUI.skin.window);
            // The border offsets tell Unity how many edge pixels of the 8×8 background stay
            // unstretched when the texture is scaled to the window.
            _winStyle.border = new RectOffset(4, 4, 4, 4);
            _winStyle.padding = new RectOffset(16, 16, 14, 14);
            _winStyle.normal.background = _winBgTex;
            _winStyle.onNormal.background = _winBgTex;

            _cardStyle = new GUIStyle(GUI.skin.box);
            _cardStyle.border = new RectOffset(4, 4, 4, 4);
            _cardStyle.padding = new RectOffset(14, 14, 12, 12);
            _cardStyle.margin = new RectOffset(0, 0, 6, 8);
            _cardStyle.normal.background = _cardBgTex;

            _titleStyle = new GUIStyle();
            _titleStyle.fontSize = 16;
            _titleStyle.fontStyle = FontStyle.Bold;
            _titleStyle.alignment = TextAnchor.MiddleLeft;
            _titleStyle.normal.textColor = Color.white;

            _subTitleStyle = new GUIStyle();
            _subTitleStyle.fontSize = 10;
            _subTitleStyle.alignment = TextAnchor.MiddleLeft;
            _subTitleStyle.normal.textColor = new Color(0.55f, 0.65f, 0.75f);

            _sectionHeaderStyle = new GUIStyle();
            _sectionHeaderStyle.fontSize = 12;
            _sectionHeaderStyle.fontStyle = FontStyle.Bold;
            _sectionHeaderStyle.margin = new RectOffset(0, 0, 4, 6);
            _sectionHeaderStyle.normal.textColor = new Color(0.40f, 0.75f, 1f);

            _labelStyle = new GUIStyle(GUI.skin.label);
            _labelStyle.fontSize = 12;
            _labelStyle.alignment = TextAnchor.MiddleLeft;
            _labelStyle.normal.textColor = new Color(0.86f, 0.90f, 0.94f);

            _btnStyle = new GUIStyle(GUI.skin.button);
            _btnStyle.fontSize = 12;
            _btnStyle.fontStyle = FontStyle.Normal;
            _btnStyle.padding = new RectOffset(10, 10, 6, 6);
            _btnStyle.border = new RectOffset(4, 4, 4, 4);
            _btnStyle.normal.background = _btnNormalTex;
            _btnStyle.hover.background = _btnHoverTex;
            _btnStyle.active.background = _btnActiveTex;
            _btnStyle.normal.textColor = new Color(0.92f, 0.95f, 0.98f);
            _btnStyle.hover.textColor = Color.white;

            _tabStyle = new GUIStyle(_btnStyle);
            _tabStyle.fontSize = 12;
            _tabStyle.fontStyle = FontStyle.Bold;
            _tabStyle.normal.background = _tabNormalTex;
            _tabStyle.normal.textColor = new Color(0.65f, 0.72f, 0.80f);

            _tabActiveStyle = new GUIStyle(_tabStyle);
            _tabActiveStyle.normal.background = _tabActiveTex;
            _tabActiveStyle.normal.textColor = new Color(0.40f, 0.85f, 1f);

            _toggleActiveStyle = new GUIStyle(_btnStyle);
            _toggleActiveStyle.alignment = TextAnchor.MiddleLeft;
            // This background texture is made inline and is not kept in any texture field.
            _toggleActiveStyle.normal.background = MakeTex(8, 8, new Color(0.08f, 0.22f, 0.16f, 1.0f), deepTeal, 1);
            _toggleActiveStyle.normal.textColor = new Color(0.45f, 1f, 0.65f);

            _toggleInactiveStyle = new GUIStyle(_btnStyle);
            _toggleInactiveStyle.alignment = TextAnchor.MiddleLeft;
            _toggleInactiveStyle.normal.background = _btnNormalTex;
            _toggleInactiveStyle.normal.textColor = new Color(0.60f, 0.65f, 0.70f);

            _badgeStyle = new GUIStyle(GUI.skin.box);
            _badgeStyle.fontStyle = FontStyle.Bold;
            _badgeStyle.fontSize = 12;
            _badgeStyle.alignment = TextAnchor.MiddleCenter;
            _badgeStyle.normal.background = _accentBadgeTex;
            _badgeStyle.normal.textColor = new Color(0.40f, 0.85f, 1f);

            _gripStyle = new GUIStyle();
            _gripStyle.fontSize = 12;
            _gripStyle.fontStyle = FontStyle.Bold;
            _gripStyle.alignment = TextAnchor.LowerRight;
            _gripStyle.normal.textColor = new Color(0.40f, 0.75f, 1f, 0.80f);

            // These two styles are assigned into GUI.skin by DrawMenuWindow just before the main
            // scroll view begins.
            _scrollBarStyle = new GUIStyle(GUI.skin.verticalScrollbar);
            _scrollBarStyle.normal.background = _scrollBgTex;
            _scrollBarStyle.fixedWidth = 6f;
            _scrollBarStyle.margin = new RectOffset(2, 2, 0, 0);

            _scrollThumbStyle = new GUIStyle(GUI.skin.verticalScrollbarThumb);
            _scrollThumbStyle.normal.background = _scrollThumbTex;
            _scrollThumbStyle.hover.background = _scrollThumbHoverTex;
            _scrollThumbStyle.active.background = _scrollThumbHoverTex;
            _scrollThumbStyle.fixedWidth = 6f;

            _skinBtnStyle = new GUIStyle(_btnStyle);
            _skinBtnStyle.fontSize = 11;
            _skinBtnStyle.alignment = TextAnchor.MiddleLeft;
            _skinBtnStyle.margin = new RectOffset(2, 2, 2, 2);

            _skinSelectedBtnStyle = new GUIStyle(_skinBtnStyle);
            _skinSelectedBtnStyle.normal.background = _selectedSkinTex;
            _skinSelectedBtnStyle.normal.textColor = new Color(0.45f, 1f, 0.70f);
            _skinSelectedBtnStyle.fontStyle = FontStyle.Bold;
        }

        /// <summary>
        /// Checks the Input System first. The KeyCode name is parsed as a Key case-insensitively,
        /// so KeyCode.F5 becomes Key.F5 and "BackQuote" also matches "Backquote". F5, F6, Insert
        /// and BackQuote are then checked explicitly. The legacy Input class comes last, in its own
        /// try, because it throws when the legacy input manager is disabled. Each path's exceptions
        /// are swallowed, so a failure in one still lets the next run.
        /// </summary>
        private bool IsHotkeyPressed()
        {
            try
            {
                Keyboard kbd = Keyboard.current;
                if (kbd != null)
                {
                    Key key;
                    if (Enum.TryParse<Key>(MenuKey.Value.ToString(), true, out key))
                    {
                        if (kbd[key].wasPressedThisFrame) return true;
                    }

                    if (MenuKey.Value == KeyCode.F5 && kbd.f5Key.wasPressedThisFrame) return true;
                    if (MenuKey.Value == KeyCode.F6 && kbd.f6Key.wasPressedThisFrame) return true;
                    if (MenuKey.Value == KeyCode.Insert && kbd.insertKey.wasPressedThisFrame) return true;
                    if (MenuKey.Value == KeyCode.BackQuote && kbd.backquoteKey.wasPressedThisFrame) return true;
                }
            }
            catch { }

            try
            {
                if (Input.GetKeyDown(MenuKey.Value)) return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// The unscaled time of the last toggle, used to ignore presses within 0.2 seconds of it.
        /// For example, after a toggle at 10.00 s, a press at 10.15 s is ignored and one at 10.25 s
        /// is accepted.
        /// </summary>
        private float _lastToggleTime = 0f;

        private void Update()
        {
            try
            {
                if (IsHotkeyPressed())
                {
                    // Unscaled time keeps the debounce working even when the game's time scale is
                    // 0.
                    if (Time.unscaledTime - _lastToggleTime > 0.2f)
                    {
                        _lastToggleTime = Time.unscaledTime;
                        SetMenuOpen(!_showMenu);
                    }
                }

                // Forces the cursor visible and unlocked on every frame the menu is open, whatever
                // else set it during that frame.
                if (_showMenu)
                {
                    Cursor.visible = true;
                    Cursor.lockState = CursorLockMode.None;
                }
            }
            catch { }
        }

        /// <summary>
        /// Unity calls this several times per frame, once per GUI event. Resize handling runs
        /// before the window is drawn so that the window uses the updated rectangle in the same
        /// pass.
        /// </summary>
        private void OnGUI()
        {
            if (!_showMenu) return;

            try
            {
                InitStyles();
                // A very low depth draws this GUI above scripts that use a higher depth.
                GUI.depth = -9999;

                Event currEvent = Event.current;
                // A 24×24 grip in the window's bottom-right corner, in screen GUI coordinates,
                // because this code runs outside the window callback.
                Rect handleRect = new Rect(_windowRect.x + _windowRect.width - 24f, _windowRect.y + _windowRect.height - 24f, 24f, 24f);

                if (currEvent.type == EventType.MouseDown && currEvent.button == 0 && handleRect.Contains(currEvent.mousePosition))
                {
                    _isResizing = true;
                    _resizeStartMouse = currEvent.mousePosition;
                    _resizeStartSize = new Vector2(_windowRect.width, _windowRect.height);
                    // Consuming the press stops the window from also treating it as a click or a
                    // drag start.
                    currEvent.Use();
                }

                if (_isResizing)
                {
                    // The size is also updated on Repaint, so the window follows the mouse between
                    // drag events. For example, starting at 600 wide and moving +150 px gives 750,
                    // capped at Screen.width minus the window's x and never less than 500.
                    if (currEvent.type == EventType.MouseDrag || currEvent.type == EventType.Repaint)
                    {
                        Vector2 delta = currEvent.mousePosition - _resizeStartMouse;
                        _windowRect.width = Mathf.Clamp(_resizeStartSize.x + delta.x, 500f, Screen.width - _windowRect.x);
                        _windowRect.height = Mathf.Clamp(_resizeStartSize.y + delta.y, 420f, Screen.height - _windowRect.y);
                    }
                    // rawType reports MouseUp even when a control has already used the event, so
                    // the resize ends wherever the button is released.
                    if (currEvent.rawType == EventType.MouseUp)
                    {
                        _isResizing = false;
                    }
                }

                // Keeps the window on screen. If the window is wider or taller than the screen,
                // Max(0, …) makes the range 0..0, which pins it to the left or top edge.
                _windowRect.x = Mathf.Clamp(_windowRect.x, 0f, Mathf.Max(0f, Screen.width - _windowRect.width));
                _windowRect.y = Mathf.Clamp(_windowRect.y, 0f, Mathf.Max(0f, Screen.height - _windowRect.height));

                GUI.backgroundColor = Color.white;

                // The returned rectangle includes any move made by DragWindow inside the callback.
                // The title is empty because DrawMenuWindow draws its own header.
                _windowRect = GUI.Window(984321, _windowRect, DrawMenuWindow, string.Empty, _winStyle);
            }
            catch (Exception ex)
            {
                if (Log != null) Log.LogError("OnGUI Exception: " + ex);
            }
        }

        /// <summary>
        /// The window callback. Its layout groups must stay balanced: each Begin has an End in
        /// every tab branch. DragWindow is placed last so the header buttons take their clicks
        /// before the drag strip does.
        /// </summary>
        private void DrawMenuWindow(int id)
        {
            try
            {
                // Header bar
                GUILayout.BeginHorizontal();
                if (_modIcon != null)
                {
                    GUILayout.Label(_modIcon, GUILayout.Width(38), GUILayout.Height(38));
                    GUILayout.Space(10f);
                }
                GUILayout.BeginVertical();
                GUILayout.Label("SuperCreatures", _titleStyle);
                GUILayout.Label(string.Format("v{0} | Config Overlay", PluginInfo.VERSION), _subTitleStyle);
                GUILayout.EndVertical();
                GUILayout.FlexibleSpace();
                // The button flips the stored language. T reads the new value on the next GUI
                // pass, so every label switches at once.
                string langLabel = (SelectedLanguage.Value == ModLanguage.Russian) ? "RU" : "EN";
                if (GUILayout.Button(langLabel, _btnStyle, GUILayout.Height(28), GUILayout.Width(54)))
                {
                    SelectedLanguage.Value = (SelectedLanguage.Value == ModLanguage.Russian) ? ModLanguage.English : ModLanguage.Russian;
                }
                GUILayout.Space(6f);
                if (GUILayout.Button("X", _btnStyle, GUILayout.Width(32), GUILayout.Height(28)))
                {
                    // Goes through SetMenuOpen rather than clearing the flag directly, so the
                    // cursor is hidden and locked again.
                    SetMenuOpen(false);
                }
                GUILayout.EndHorizontal();

                GUILayout.Space(10f);

                // Tab Bar
                GUILayout.BeginHorizontal();
                // Tab positions 0..3 match the _currentTab branches below. Any value other than 0,
                // 1 or 2 falls through to General.
                string[] tabs = new string[]
                {
                    T("Drip Fish", "Супер-рыбы"),
                    T("Slot Machine", "Автомат"),
                    T("Fishing", "Рыбалка"),
                    T("General", "Общие")
                };
                for (int i = 0; i < tabs.Length; i++)
                {
                    if (GUILayout.Button(tabs[i], (_currentTab == i) ? _tabActiveStyle : _tabStyle, GUILayout.Height(32)))
                    {
                        _currentTab = i;
                    }
                }
                GUILayout.EndHorizontal();

                GUILayout.Space(10f);

                // Scroll container
                GUI.skin.verticalScrollbar = _scrollBarStyle;
                GUI.skin.verticalScrollbarThumb = _scrollThumbStyle;
                _scrollPos = GUILayout.BeginScrollView(_scrollPos);

                if (_currentTab == 0)
                {
                    // Tab 0: Super Creatures
                    GUILayout.BeginVertical(_cardStyle);
                    GUILayout.Label(T("SUPER CREATURES (DRIP)", "ШАНСЫ СУПЕР-РЫБЫ (DRIP)"), _sectionHeaderStyle);
                    GUILayout.Space(6f);

                    string alwaysText = AlwaysSuper.Value ? T("[v] 100% Super Fish Guaranteed", "[v] 100% Супер-рыба гарантирована на каждый улов") : T("[ ] Guarantee 100% Super Fish", "[ ] Гарантировать 100% супер-рыбу");
                    // A button acting as a checkbox: the text and style show the current value,
                    // and a click inverts it.
                    if (GUILayout.Button(alwaysText, AlwaysSuper.Value ? _toggleActiveStyle : _toggleInactiveStyle, GUILayout.Height(30)))
                    {
                        AlwaysSuper.Value = !AlwaysSuper.Value;
                    }

                    GUILayout.Space(8f);
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(T("Spawn Chance:", "Шанс клёва супер-рыбы:"), _labelStyle);
                    // The badge shows 100% while AlwaysSuper is on, but the stored chance
                    // underneath is left unchanged.
                    string chanceText = AlwaysSuper.Value ? "100%" : string.Format("{0}%", SuperCreatureChance.Value);
                    GUILayout.Label(chanceText, _badgeStyle, GUILayout.Width(60), GUILayout.Height(24));
                    GUILayout.EndHorizontal();
                    // The slider returns a float, and the cast truncates it. For example, 49.8
                    // becomes 49 before the config range check.
                    SuperCreatureChance.Value = (int)GUILayout.HorizontalSlider(SuperCreatureChance.Value, 0f, 100f);

                    GUILayout.Space(8f);

                    string bossText = AllowBosses.Value ? T("[v] Bosses & Mini-Bosses can be Drip", "[v] Применять Drip-модификатор к боссам") : T("[ ] Allow Bosses to roll Drip variants", "[ ] Разрешить Drip-модификатор для боссов");
                    if (GUILayout.Button(bossText, AllowBosses.Value ? _toggleActiveStyle : _toggleInactiveStyle, GUILayout.Height(30)))
                    {
                        AllowBosses.Value = !AllowBosses.Value;
                    }
                    GUILayout.EndVertical();
                }
                else if (_currentTab == 1)
                {
                    // Tab 1: Slot Machine
                    GUILayout.BeginVertical(_cardStyle);
                    GUILayout.Label(T("ITEM REEL FILTER", "ФИЛЬТР ВЫПАДАЮЩИХ ПРЕДМЕТОВ"), _sectionHeaderStyle);
                    GUILayout.Space(4f);
                    string[] filterNamesEn = new string[] { "ALL ITEMS", "KNIVES ONLY", "SNIPER RIFLES ONLY", "ASSAULT RIFLES ONLY", "FISHING RODS ONLY", "SHOTGUNS ONLY", "BOAT SKINS ONLY" };
                    string[] filterNamesRu = new string[] { "ВСЕ ПРЕДМЕТЫ", "ТОЛЬКО НОЖИ", "ТОЛЬКО СНАЙПЕРКИ", "ТОЛЬКО АВТОМАТЫ", "ТОЛЬКО УДОЧКИ", "ТОЛЬКО ДРОБОВИКИ", "ТОЛЬКО КАТЕР" };
                    // The enum value is used as an index into the seven-entry name arrays. The
                    // arrows wrap within 0..6: "<" at 0 goes to 6, and ">" at 6 goes back to 0.
                    int currFilterIdx = (int)ItemFilter.Value;

                    GUILayout.BeginHorizontal();
                    if (GUILayout.Button("<", _btnStyle, GUILayout.Width(36), GUILayout.Height(32)))
                    {
                        currFilterIdx = (currFilterIdx > 0) ? currFilterIdx - 1 : 6;
                        ItemFilter.Value = (SlotItemFilter)currFilterIdx;
                    }
                    // Reads currFilterIdx after any arrow press in the same pass, so the label
                    // already shows the new filter.
                    string showFilterName = IsRussian ? filterNamesRu[currFilterIdx] : filterNamesEn[currFilterIdx];
                    GUILayout.Box(showFilterName, _badgeStyle, GUILayout.ExpandWidth(true), GUILayout.Height(32));
                    if (GUILayout.Button(">", _btnStyle, GUILayout.Width(36), GUILayout.Height(32)))
                    {
                        currFilterIdx = (currFilterIdx < 6) ? currFilterIdx + 1 : 0;
                        ItemFilter.Value = (SlotItemFilter)currFilterIdx;
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.EndVertical();

                    GUILayout.BeginVertical(_cardStyle);
                    GUILayout.Label(T("GUARANTEED SKIN DROP (BY ID)", "ВЫПАДЕНИЕ СКИНА ПО ID (100%)"), _sectionHeaderStyle);
                    GUILayout.Space(4f);

                    bool isForceSpecific = SpecificSkinIndex.Value >= 0;
                    string forceSpecificText = isForceSpecific ? string.Format(T("[v] Force Skin by ID: #{0} (Active)", "[v] Выбивать по ID: #{0} (Включено)"), SpecificSkinIndex.Value) : T("[ ] Force Specific Skin by ID (Click to open list)", "[ ] Выбивать по ID (Нажмите для выбора скина)");
                    // Turning the option on selects index 0, the first skin. Turning it off stores
                    // -1, which disables forcing.
                    if (GUILayout.Button(forceSpecificText, isForceSpecific ? _toggleActiveStyle : _toggleInactiveStyle, GUILayout.Height(32)))
                    {
                        if (isForceSpecific)
                        {
                            SpecificSkinIndex.Value = -1;
                        }
                        else
                        {
                            SpecificSkinIndex.Value = 0;
                        }
                    }

                    if (isForceSpecific)
                    {
                        GUILayout.Space(6f);
                        GUILayout.BeginHorizontal();
                        GUILayout.Label(T("Click a skin below to guarantee it on your next spin:", "Выберите скин из списка для 100% выпадения:"), _subTitleStyle);
                        GUILayout.FlexibleSpace();
                        if (GUILayout.Button(T("Turn Off", "Отключить"), _btnStyle, GUILayout.Width(80), GUILayout.Height(24)))
                        {
                            SpecificSkinIndex.Value = -1;
                        }
                        GUILayout.EndHorizontal();

                        GUILayout.Space(4f);

                        // Fetch preset based on filter (Boat skins or regular Item skins)
                        SkinPreset sample = GetSamplePresetForFilter(ItemFilter.Value);
                        if (sample != null && sample.Skins != null && sample.Skins.Count > 0)
                        {
                            int skinCount = sample.Skins.Count;
                            _skinScrollPos = GUILayout.BeginScrollView(_skinScrollPos, GUILayout.Height(150));
                            for (int si = 0; si < skinCount; si++)
                            {
                                ItemSkin skin = sample.Skins[si];
                                // Unnamed skins are labeled by position, for example "Skin #3".
                                string skinName = !string.IsNullOrEmpty(skin.Name) ? skin.Name : string.Format("Skin #{0}", si);
                                string rarityStr = skin.Rarity.ToString();
                                // Selection is by list index. If the filter changes, the same
                                // index then points into a different preset's list.
                                bool isSelected = SpecificSkinIndex.Value == si;

                                string btnText = string.Format("[#{0}] {1}  •  {2}{3}", si, skinName, rarityStr, isSelected ? T("  [✓ SELECTED]", "  [✓ ВЫБРАН]") : "");
                                GUIStyle currStyle = isSelected ? _skinSelectedBtnStyle : _skinBtnStyle;
                                if (GUILayout.Button(btnText, currStyle, GUILayout.Height(26)))
                                {
                                    SpecificSkinIndex.Value = si;
                                }
                            }
                            GUILayout.EndScrollView();
                        }
                        else
                        {
                            GUILayout.Label(T("Adjust skin ID manually via slider below:", "Настройте номер скина ID вручную слайдером:"), _labelStyle);
                            // Used only when no preset with skins is found. The slider covers
                            // 0..20 and truncates like the others.
                            SpecificSkinIndex.Value = (int)GUILayout.HorizontalSlider(SpecificSkinIndex.Value, 0f, 20f);
                        }
                    }
                    GUILayout.EndVertical();

                    GUILayout.BeginVertical(_cardStyle);
                    GUILayout.Label(T("SKIN RARITY CHANCES", "ШАНСЫ РЕДКОСТИ"), _sectionHeaderStyle);
                    GUILayout.Space(4f);

                    // Works like AlwaysSuper: while on, the Legendary badge shows 100% and the
                    // stored chance is left as it was.
                    string legendaryGuaranteedText = SlotAlwaysLegendary.Value ? T("[v] 100% Legendary Skin Guaranteed", "[v] 100% Легендарный скин на каждый спин") : T("[ ] Force 100% Legendary Skin", "[ ] Гарантировать 100% Легендарку");
                    if (GUILayout.Button(legendaryGuaranteedText, SlotAlwaysLegendary.Value ? _toggleActiveStyle : _toggleInactiveStyle, GUILayout.Height(30)))
                    {
                        SlotAlwaysLegendary.Value = !SlotAlwaysLegendary.Value;
                    }

                    GUILayout.Space(8f);
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(T("Legendary Skin Chance:", "Шанс на Легендарный скин:"), _labelStyle);
                    string legChanceText = SlotAlwaysLegendary.Value ? "100%" : string.Format("{0}%", SlotLegendaryChance.Value);
                    GUILayout.Label(legChanceText, _badgeStyle, GUILayout.Width(60), GUILayout.Height(22));
                    GUILayout.EndHorizontal();
                    SlotLegendaryChance.Value = (int)GUILayout.HorizontalSlider(SlotLegendaryChance.Value, 0f, 100f);

                    GUILayout.Space(6f);
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(T("Rare Skin Chance:", "Шанс на Редкий скин:"), _labelStyle);
                    // Unlike the Legendary badge, the Rare badge always shows the stored value. No
                    // guarantee toggle overrides it.
                    string rareChanceText = string.Format("{0}%", SlotRareChance.Value);
                    GUILayout.Label(rareChanceText, _badgeStyle, GUILayout.Width(60), GUILayout.Height(22));
                    GUILayout.EndHorizontal();
                    SlotRareChance.Value = (int)GUILayout.HorizontalSlider(SlotRareChance.Value, 0f, 100f);
                    GUILayout.EndVertical();

                    GUILayout.BeginVertical(_cardStyle);
                    GUILayout.Label(T("CATEGORY ROLL WEIGHTS", "МНОЖИТЕЛИ ВЕРОЯТНОСТИ КАТЕГОРИЙ"), _sectionHeaderStyle);
                    GUILayout.Space(4f);

                    // Fishing Rod Weight
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(T("Fishing Rods:", "Удочки:"), _labelStyle);
                    string rodText = string.Format("{0:F1}x", FishingRodWeight.Value);
                    GUILayout.Label(rodText, _badgeStyle, GUILayout.Width(50), GUILayout.Height(20));
                    GUILayout.EndHorizontal();
                    // Rounded to one decimal so that the stored value matches the F1 badge. For
                    // example, a slider value of 3.46 is stored as 3.5.
                    FishingRodWeight.Value = (float)Math.Round(GUILayout.HorizontalSlider(FishingRodWeight.Value, 0f, 10.0f), 1);

                    // Sniper Weight
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(T("Sniper Rifles:", "Снайперские винтовки:"), _labelStyle);
                    string sniperText = string.Format("{0:F1}x", SniperWeight.Value);
                    GUILayout.Label(sniperText, _badgeStyle, GUILayout.Width(50), GUILayout.Height(20));
                    GUILayout.EndHorizontal();
                    SniperWeight.Value = (float)Math.Round(GUILayout.HorizontalSlider(SniperWeight.Value, 0f, 10.0f), 1);

                    // Knife Weight
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(T("Knives & Melee:", "Ножи и холодное оружие:"), _labelStyle);
                    string knifeText = string.Format("{0:F1}x", KnifeWeight.Value);
                    GUILayout.Label(knifeText, _badgeStyle, GUILayout.Width(50), GUILayout.Height(20));
                    GUILayout.EndHorizontal();
                    KnifeWeight.Value = (float)Math.Round(GUILayout.HorizontalSlider(KnifeWeight.Value, 0f, 10.0f), 1);

                    // Shotgun Weight
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(T("Shotguns:", "Дробовики:"), _labelStyle);
                    string shotgunText = string.Format("{0:F1}x", ShotgunWeight.Value);
                    GUILayout.Label(shotgunText, _badgeStyle, GUILayout.Width(50), GUILayout.Height(20));
                    GUILayout.EndHorizontal();
                    ShotgunWeight.Value = (float)Math.Round(GUILayout.HorizontalSlider(ShotgunWeight.Value, 0f, 10.0f), 1);

                    // Firearms Weight
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(T("Assault Rifles & Guns:", "Автоматы и огнестрел:"), _labelStyle);
                    string gunText = string.Format("{0:F1}x", FirearmsWeight.Value);
                    GUILayout.Label(gunText, _badgeStyle, GUILayout.Width(50), GUILayout.Height(20));
                    GUILayout.EndHorizontal();
                    FirearmsWeight.Value = (float)Math.Round(GUILayout.HorizontalSlider(FirearmsWeight.Value, 0f, 10.0f), 1);

                    // Boat Skin Weight
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(T("Boat Skins:", "Скины катера:"), _labelStyle);
                    string boatText = string.Format("{0:F1}x", BoatWeight.Value);
                    GUILayout.Label(boatText, _badgeStyle, GUILayout.Width(50), GUILayout.Height(20));
                    GUILayout.EndHorizontal();
                    BoatWeight.Value = (float)Math.Round(GUILayout.HorizontalSlider(BoatWeight.Value, 0f, 10.0f), 1);
                    GUILayout.EndVertical();
                }
                else if (_currentTab == 2)
                {
                    // Tab 2: Fishing
                    GUILayout.BeginVertical(_cardStyle);
                    GUILayout.Label(T("FISHING MULTIPLIERS", "МНОЖИТЕЛИ КЛЁВА НА УДОЧКУ"), _sectionHeaderStyle);
                    GUILayout.Space(6f);

                    GUILayout.BeginHorizontal();
                    GUILayout.Label(T("Rare Fish Species Multiplier:", "Клёв редких рыб (Dripper, Shark, Gar):"), _labelStyle);
                    string rareMultText = string.Format("{0:F1}x", RareFishMultiplier.Value);
                    GUILayout.Label(rareMultText, _badgeStyle, GUILayout.Width(55), GUILayout.Height(22));
                    GUILayout.EndHorizontal();
                    // The slider's lower end of 1.0 matches the config range, so the multiplier
                    // cannot be dragged below 1x.
                    RareFishMultiplier.Value = (float)Math.Round(GUILayout.HorizontalSlider(RareFishMultiplier.Value, 1.0f, 10.0f), 1);

                    GUILayout.Space(8f);
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(T("Boss & Mini-Boss Hook Multiplier:", "Шанс зацепить босса удочкой:"), _labelStyle);
                    string bossMultText = string.Format("{0:F1}x", BossHookMultiplier.Value);
                    GUILayout.Label(bossMultText, _badgeStyle, GUILayout.Width(55), GUILayout.Height(22));
                    GUILayout.EndHorizontal();
                    BossHookMultiplier.Value = (float)Math.Round(GUILayout.HorizontalSlider(BossHookMultiplier.Value, 1.0f, 10.0f), 1);
                    GUILayout.EndVertical();
                }
                else
                {
                    // Tab 3: General
                    GUILayout.BeginVertical(_cardStyle);
                    GUILayout.Label(T("GENERAL SETTINGS", "ОБЩИЕ НАСТРОЙКИ МОДА"), _sectionHeaderStyle);
                    GUILayout.Space(6f);

                    string enabledText = ModEnabled.Value ? T("[v] Mod is ENABLED (Custom rates active)", "[v] Мод ВКЛЮЧЕН (Действуют настройки мода)") : T("[ ] Mod is DISABLED (100% Vanilla game)", "[ ] Мод ВЫКЛЮЧЕН (100% оригинальная игра)");
                    if (GUILayout.Button(enabledText, ModEnabled.Value ? _toggleActiveStyle : _toggleInactiveStyle, GUILayout.Height(32)))
                    {
                        ModEnabled.Value = !ModEnabled.Value;
                    }

                    GUILayout.Space(10f);
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(T("In-Game Menu Hotkey:", "Клавиша открытия меню:"), _labelStyle);
                    // Only displays the hotkey. Apart from the reset button, nothing in this
                    // window changes it.
                    string hotkeyText = string.Format("[ {0} ]", MenuKey.Value);
                    GUILayout.Label(hotkeyText, _badgeStyle, GUILayout.Width(75), GUILayout.Height(24));
                    GUILayout.EndHorizontal();

                    GUILayout.Space(16f);
                    // Writes the same defaults that Awake passes to Bind. A default changed in one
                    // place must also be changed in the other, or resetting will disagree with a
                    // fresh config.
                    if (GUILayout.Button(T("Reset All Settings to Default", "Сбросить все настройки по умолчанию"), _btnStyle, GUILayout.Height(32)))
                    {
                        SelectedLanguage.Value = ModLanguage.English;
                        MenuKey.Value = KeyCode.F5;
                        ModEnabled.Value = true;
                        SuperCreatureChance.Value = 50;
                        AlwaysSuper.Value = false;
                        AllowBosses.Value = false;
                        ItemFilter.Value = SlotItemFilter.All;
                        SpecificSkinIndex.Value = -1;
                        SlotLegendaryChance.Value = 50;
                        SlotRareChance.Value = 30;
                        SlotAlwaysLegendary.Value = false;
                        FishingRodWeight.Value = 1.0f;
                        SniperWeight.Value = 1.0f;
                        KnifeWeight.Value = 1.0f;
                        ShotgunWeight.Value = 1.0f;
                        FirearmsWeight.Value = 1.0f;
                        BoatWeight.Value = 1.0f;
                        RareFishMultiplier.Value = 2.0f;
                        BossHookMultiplier.Value = 1.0f;
                    }
                    GUILayout.EndVertical();
                }

                GUILayout.EndScrollView();

                GUILayout.Space(6f);
                GUILayout.BeginHorizontal();
                // Both formatted strings are built whatever the language, because T's arguments
                // are evaluated before the call.
                GUILayout.Label(T(string.Format("Press [{0}] to close | Drag header to move | Drag corner [//] to resize", MenuKey.Value), string.Format("Нажмите [{0}] для закрытия | Шапка: перемещение | Угол [//]: размер", MenuKey.Value)), _subTitleStyle);
                GUILayout.FlexibleSpace();
                GUILayout.Label("//", _gripStyle, GUILayout.Width(20), GUILayout.Height(16));
                GUILayout.EndHorizontal();

                // A 52-pixel strip across the top, in window coordinates, serves as the drag
                // handle. The 10000 width covers any window width.
                GUI.DragWindow(new Rect(0f, 0f, 10000f, 52f));
            }
            catch (Exception ex)
            {
                if (Log != null) Log.LogError("DrawMenuWindow Exception: " + ex);
            }
        }

        /// <summary>
        /// Prefers the current boat's preset. Otherwise it scans every loaded Boat object,
        /// including inactive ones and assets, and returns the first preset found. It returns null
        /// when no boat has one or an exception is thrown.
        /// </summary>
        public static SkinPreset GetBoatSkinPreset()
        {
            try
            {
                if (BoatManager.Boat != null && BoatManager.Boat.SkinPreset != null)
                {
                    return BoatManager.Boat.SkinPreset;
                }

                Boat[] allBoats = Resources.FindObjectsOfTypeAll<Boat>();
                if (allBoats != null && allBoats.Length > 0)
                {
                    for (int i = 0; i < allBoats.Length; i++)
                    {
                        if (allBoats[i] != null && allBoats[i].SkinPreset != null)
                        {
                            return allBoats[i].SkinPreset;
                        }
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Fallback order: for the boats filter, the boat preset. Otherwise, the first item in
        /// GameInfo's _allItems dictionary that has a preset and passes MatchesItem for the filter.
        /// Next, the first such match in SlotMachine.AvailableItems, then any available item with a
        /// preset regardless of filter, then a boat preset, and finally null.
        /// </summary>
        internal static SkinPreset GetSamplePresetForFilter(SlotItemFilter filter)
        {
            try
            {
                if (filter == SlotItemFilter.BoatsOnly)
                {
                    return GetBoatSkinPreset();
                }

                // _allItems is read by reflection, and GetValue(null) reads it as a static field.
                // If the field is not found, the search skips to SlotMachine.AvailableItems.
                FieldInfo allItemsField = AccessTools.Field(typeof(GameInfo), "_allItems");
                if (allItemsField != null)
                {
                    // The as cast yields null if the field holds a different type. That also skips
                    // to the next source.
                    Dictionary<byte, Item> allItems = allItemsField.GetValue(null) as Dictionary<byte, Item>;
                    if (allItems != null)
                    {
                        // Takes the first match in the dictionary's enumeration order, so the
                        // sample depends on how the dictionary enumerates.
                        foreach (KeyValuePair<byte, Item> kvp in allItems)
                        {
                            Item it = kvp.Value;
                            if (it != null && it.SkinPreset != null && SlotMachineManagerPatch.MatchesItem(it, filter))
                            {
                                return it.SkinPreset;
                            }
                        }
                    }
                }

                if (SlotMachine.AvailableItems != null)
                {
                    for (int i = 0; i < SlotMachine.AvailableItems.Length; i++)
                    {
                        Item it = SlotMachine.AvailableItems[i];
                        if (it != null && it.SkinPreset != null && SlotMachineManagerPatch.MatchesItem(it, filter))
                        {
                            return it.SkinPreset;
                        }
                    }

                    // This second pass ignores the filter. The skin list then shows some item's
                    // skins rather than falling back to the slider.
                    for (int i = 0; i < SlotMachine.AvailableItems.Length; i++)
                    {
                        Item it = SlotMachine.AvailableItems[i];
                        if (it != null && it.SkinPreset != null) return it.SkinPreset;
                    }
                }

                SkinPreset boatPreset = GetBoatSkinPreset();
                if (boatPreset != null) return boatPreset;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Removes only the patches made through _harmony. The mod-menu postfix, registered under
        /// its own ID, is not touched here.
        /// </summary>
        private void OnDestroy()
        {
            if (_harmony != null) _harmony.UnpatchSelf();
        }
    }
}
