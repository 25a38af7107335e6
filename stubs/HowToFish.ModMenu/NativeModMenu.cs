// Stand-in for the optional menu mod HowToFish.ModMenu, not the mod: its settings page lays out one
// label a setting of the selected mod, reading "Section / Key", under the settings column _right.
using BepInEx.Configuration;
using TMPro;
using UnityEngine;

namespace HowToFish.ModMenu
{
    public class NativeModMenu : MonoBehaviour
    {
        public class ModEntry
        {
            public string Guid;
            public ConfigFile Config;
        }

        private ModEntry _selected;
        private RectTransform _right;

        private void Awake()
        {
            _right = (RectTransform)new GameObject("Settings", typeof(RectTransform)).transform;
            _right.SetParent(transform);
        }

        /// <summary>Selects the mod whose settings page RenderSettings lays out.</summary>
        public void Select(string guid, ConfigFile config)
        {
            _selected = new ModEntry { Guid = guid, Config = config };
        }

        public void RenderSettings()
        {
            for (int i = _right.childCount - 1; i >= 0; i--) Destroy(_right.GetChild(i).gameObject);
            if (_selected == null) return;
            foreach (ConfigDefinition setting in _selected.Config.Keys)
            {
                GameObject row = new GameObject(setting.Key, typeof(RectTransform));
                row.transform.SetParent(_right);
                row.AddComponent<TextMeshProUGUI>().text = setting.Section + " / " + setting.Key;
            }
        }
    }
}
