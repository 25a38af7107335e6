/*
 * Declares the mod's identity constants and two settings enums, plus a postfix that turns the
 * English labels on this mod's settings page into Russian. The postfix reads the menu instance's
 * private _selected and _right fields by reflection. It goes on only when the selected entry's
 * Guid equals PluginInfo.GUID, then rewrites matching TextMeshProUGUI labels under the right-hand
 * panel. Nothing changes unless SuperCreaturesPlugin.IsRussian is true, and any exception is
 * swallowed, so a changed menu layout just leaves the labels in English.
 */
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace SuperCreatures
{
    public static class PluginInfo
    {
        /// <summary>
        /// The postfix compares this value with the selected menu entry's Guid, so only this mod's
        /// settings page gets relabelled.
        /// </summary>
        public const string GUID = "com.howToFish.supercreatures";
        public const string NAME = "SuperCreatures";
        public const string VERSION = "1.0.3";
    }

    public enum SlotItemFilter { All, KnivesOnly, SnipersOnly, AssaultRiflesOnly, FishingRodsOnly, ShotgunsOnly, BoatsOnly }
    public enum ModLanguage { English, Russian }

    public static class ModMenuLivePatch
    {
        // НАТИВНЫЙ ПЕРЕХВАТЧИК UI (Срабатывает в тот же миг, когда отрисовываются ячейки меню)
        public static void RenderSettings_Postfix(object __instance)
        {
            if (__instance == null || !SuperCreaturesPlugin.IsRussian) return;
            try
            {
                // AccessTools.Field returns null when the field does not exist, and each lookup is
                // null-checked, so a menu without these fields ends in a quiet return.
                var selectedField = AccessTools.Field(__instance.GetType(), "_selected");
                var selectedObj = selectedField != null ? selectedField.GetValue(__instance) : null;
                if (selectedObj == null) return;

                var guidField = AccessTools.Field(selectedObj.GetType(), "Guid");
                // If Guid holds something other than a string, this cast throws, and the empty
                // catch below ends the method.
                var guid = guidField != null ? (string)guidField.GetValue(selectedObj) : null;
                // Only the settings page of this mod is changed.
                if (guid != PluginInfo.GUID) return;

                var rightField = AccessTools.Field(__instance.GetType(), "_right");
                var rightRect = rightField != null ? (RectTransform)rightField.GetValue(__instance) : null;
                if (rightRect == null) return;

                // Passing true also collects labels on inactive objects, so rows that are hidden
                // right now are translated as well.
                var texts = rightRect.GetComponentsInChildren<TextMeshProUGUI>(true);
                for (int i = 0; i < texts.Length; i++)
                {
                    var tmp = texts[i];
                    // Labels with no text cannot match any key and are skipped.
                    if (tmp == null || string.IsNullOrEmpty(tmp.text)) continue;
                    string val = tmp.text;

                    // Contains lets a key match even when the label has text around it, and the
                    // whole label is then replaced. Only the first matching branch applies per
                    // label. After replacement the English key is gone, so later renders leave the
                    // label alone. For example, "2. Super Creatures (Drip) / AlwaysSuper" gets the
                    // Russian label ending in "(100%)".
                    if (val.Contains("0. System & Interface / Language")) tmp.text = "0. Язык / Язык интерфейса";
                    else if (val.Contains("0. System & Interface / MenuKey")) tmp.text = "0. Клавиша / Меню мода (F5)";
                    else if (val.Contains("1. General / Enabled")) tmp.text = "1. Главное / Включить мод";
                    else if (val.Contains("2. Super Creatures (Drip) / SuperCreatureChance")) tmp.text = "2. Супер-рыбы / Шанс Drip-рыбы (%)";
                    else if (val.Contains("2. Super Creatures (Drip) / AlwaysSuper")) tmp.text = "2. Супер-рыбы / Всегда супер-рыба (100%)";
                    else if (val.Contains("2. Super Creatures (Drip) / AllowBosses")) tmp.text = "2. Супер-рыбы / Применять Drip к боссам";
                    else if (val.Contains("3. Slot Machine (Rarities & Items) / ItemFilter")) tmp.text = "3. Автомат / Фильтр предметов";
                    else if (val.Contains("3. Slot Machine (Rarities & Items) / SpecificSkinIndex")) tmp.text = "3. Автомат / Номер скина ID (-1 выкл)";
                    else if (val.Contains("3. Slot Machine (Rarities & Items) / SlotLegendaryChance")) tmp.text = "3. Автомат / Шанс Легендарки (%)";
                    else if (val.Contains("3. Slot Machine (Rarities & Items) / SlotRareChance")) tmp.text = "3. Автомат / Шанс Редкого скина (%)";
                    else if (val.Contains("3. Slot Machine (Rarities & Items) / SlotAlwaysLegendary")) tmp.text = "3. Автомат / Всегда Легендарка (100%)";
                    else if (val.Contains("3. Slot Machine (Rarities & Items) / FishingRodWeight")) tmp.text = "3. Автомат / Шанс удочек (множитель)";
                    else if (val.Contains("3. Slot Machine (Rarities & Items) / SniperWeight")) tmp.text = "3. Автомат / Шанс снайперок (множитель)";
                    else if (val.Contains("3. Slot Machine (Rarities & Items) / KnifeWeight")) tmp.text = "3. Автомат / Шанс ножей (множитель)";
                    else if (val.Contains("3. Slot Machine (Rarities & Items) / ShotgunWeight")) tmp.text = "3. Автомат / Шанс дробовиков (множитель)";
                    else if (val.Contains("3. Slot Machine (Rarities & Items) / FirearmsWeight")) tmp.text = "3. Автомат / Шанс автоматов (множитель)";
                    else if (val.Contains("3. Slot Machine (Rarities & Items) / BoatWeight")) tmp.text = "3. Автомат / Шанс скина катера (множитель)";
                    else if (val.Contains("4. Fishing Multipliers / RareFishMultiplier")) tmp.text = "4. Рыбалка / Клёв редких рыб (множитель)";
                    else if (val.Contains("4. Fishing Multipliers / BossHookMultiplier")) tmp.text = "4. Рыбалка / Клёв боссов (множитель)";
                }
            }
            catch { }
        }
    }
}
