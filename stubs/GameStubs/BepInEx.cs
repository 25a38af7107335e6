// Stand-in for the BepInEx mod loader's plug-in API: the plug-in attributes, BaseUnityPlugin with its
// Logger and Config, the settings file and the log. A plug-in's settings live in
// BepInEx/config/<GUID>.cfg beside the running program, by section, one "Key = Value" a line; a saved value
// is read back when its setting is bound, and every change of a value is saved.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
            this.DependencyGUID = DependencyGUID;
            this.Flags = Flags;
        }

        public string DependencyGUID { get; }
        public DependencyFlags Flags { get; }
    }

    public static class Paths
    {
        public static string ConfigPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BepInEx", "config"); }
        }
    }

    /// <summary>A plug-in: its Logger and Config are made from the class's BepInPlugin attribute.</summary>
    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), true);
        }

        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        public void LogInfo(object data)
        {
            Log("Info", data);
        }

        public void LogError(object data)
        {
            Log("Error", data);
        }

        private void Log(string level, object data)
        {
            Console.WriteLine("[{0,-7}:{1,10}] {2}", level, SourceName, data);
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDefinition
    {
        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }

        public string Section { get; }
        public string Key { get; }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public AcceptableValueRange(T minValue, T maxValue)
        {
            // BepInEx rejects a minimum that is not below the maximum, while this stub takes any
            // pair.
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }
        public T MaxValue { get; }

        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0) return MinValue;
            if (MaxValue.CompareTo(value) < 0) return MaxValue;
            return value;
        }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(ConfigFile file, ConfigDefinition definition, ConfigDescription description)
        {
            ConfigFile = file;
            Definition = definition;
            Description = description;
        }

        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }

        internal abstract string GetSerializedValue();
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T _value;

        internal ConfigEntry(ConfigFile file, ConfigDefinition definition, T value, ConfigDescription description) : base(file, definition, description)
        {
            _value = ClampValue(value);
        }

        /// <summary>Every change is clamped to the setting's acceptable values, and saved.</summary>
        public T Value
        {
            get { return _value; }
            set
            {
                value = ClampValue(value);
                if (Equals(_value, value)) return;
                _value = value;
                // No SettingChanged event is raised here, unlike BepInEx.
                ConfigFile.Save();
            }
        }

        private T ClampValue(T value)
        {
            return Description.AcceptableValues != null ? (T)Description.AcceptableValues.Clamp(value) : value;
        }

        internal override string GetSerializedValue()
        {
            return Convert.ToString(_value, CultureInfo.InvariantCulture);
        }
    }

    public class ConfigFile
    {
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();
        // Values read from the file whose settings are not bound yet; they are kept when the file is saved.
        private readonly Dictionary<(string, string), string> _unbound = new Dictionary<(string, string), string>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath)) Read();
            if (saveOnInit) Save();
        }

        public string ConfigFilePath { get; }

        public IEnumerable<ConfigDefinition> Keys
        {
            get { return _entries.Select(e => e.Definition); }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        /// <summary>A value saved in the file is read back (enums by name, numbers in invariant culture) and clamped.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            T value = defaultValue;
            string saved;
            if (_unbound.TryGetValue((section, key), out saved))
            {
                _unbound.Remove((section, key));
                try { value = typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), saved, true) : (T)Convert.ChangeType(saved, typeof(T), CultureInfo.InvariantCulture); }
                catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException) { }
            }
            // Binding a section and key again adds a second entry here, where BepInEx hands back
            // the entry already bound.
            ConfigEntry<T> entry = new ConfigEntry<T>(this, new ConfigDefinition(section, key), value, configDescription);
            _entries.Add(entry);
            Save();
            return entry;
        }

        public void Save()
        {
            var values = _entries.Select(e => new { e.Definition.Section, e.Definition.Key, Value = e.GetSerializedValue(), e.Description.Description })
                .Concat(_unbound.Select(u => new { Section = u.Key.Item1, Key = u.Key.Item2, u.Value, Description = (string)null }));
            List<string> lines = new List<string>();
            foreach (var section in values.GroupBy(v => v.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                lines.Add("[" + section.Key + "]");
                foreach (var setting in section)
                {
                    lines.Add(string.Empty);
                    if (setting.Description != null) lines.Add("## " + setting.Description);
                    lines.Add(setting.Key + " = " + setting.Value);
                }
                lines.Add(string.Empty);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllLines(ConfigFilePath, lines);
        }

        private void Read()
        {
            string section = string.Empty;
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (line.Length > 0 && !line.StartsWith("#") && line.Contains("="))
                {
                    int eq = line.IndexOf('=');
                    _unbound[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
                }
            }
        }
    }
}
