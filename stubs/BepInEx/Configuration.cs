// Stand-in for BepInEx's configuration files: a ConfigFile reads and writes "[Section]" headers with
// "key = value" lines, each entry preceded by its description, type, default and acceptable range as
// "#" comments. Values outside their range are clamped. Not BepInEx.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BepInEx.Configuration
{
    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
        public abstract string ToDescriptionString();
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        /// <summary>
        /// Takes any bounds here; BepInEx throws when the minimum is greater than the maximum.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue) { MinValue = minValue; MaxValue = maxValue; }
        public T MinValue { get; }
        public T MaxValue { get; }
        public override object Clamp(object value) =>
            MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;
        public override string ToDescriptionString() =>
            "# Acceptable value range: From " + ConfigFile.Write(MinValue) + " to " + ConfigFile.Write(MaxValue);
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

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(ConfigFile file, string section, string key, Type type, object defaultValue, ConfigDescription description)
        {
            ConfigFile = file; Section = section; Key = key; SettingType = type; DefaultValue = defaultValue; Description = description;
        }
        public ConfigFile ConfigFile { get; }
        public string Section { get; }
        public string Key { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }
        public ConfigDescription Description { get; }
        public abstract object BoxedValue { get; set; }
        internal abstract void Load(object value);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T m_value;
        internal ConfigEntry(ConfigFile file, string section, string key, T defaultValue, ConfigDescription description)
            : base(file, section, key, typeof(T), defaultValue, description) { m_value = Clamped(defaultValue); }

        public T Value
        {
            get => m_value;
            // Saves on every set, even when the clamped value equals the old one, and raises no
            // SettingChanged event; BepInEx skips an unchanged value and raises SettingChanged
            // before saving.
            set
            {
                m_value = Clamped(value);
                if (ConfigFile.SaveOnConfigSet) ConfigFile.Save();
            }
        }

        public override object BoxedValue { get => Value; set => Value = (T)value; }

        private T Clamped(T value) => Description?.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value);
        internal override void Load(object value) => m_value = Clamped((T)value);
    }

    public class ConfigFile
    {
        private readonly List<ConfigEntryBase> m_entries = new List<ConfigEntryBase>();
        /// <summary>Values read from the file, by section and key, including those not bound yet.</summary>
        private readonly Dictionary<(string, string), string> m_stored = new Dictionary<(string, string), string>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath)) Reload();
            else if (saveOnInit) Save();
        }

        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        /// <summary>
        /// Binding the same section and key twice adds a second entry here; BepInEx returns the
        /// entry already bound.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            var entry = new ConfigEntry<T>(this, section, key, defaultValue, configDescription);
            if (m_stored.TryGetValue((section, key), out string text)) entry.Load(Read(text, typeof(T)));
            m_entries.Add(entry);
            if (SaveOnConfigSet) Save();
            return entry;
        }

        public void Reload()
        {
            m_stored.Clear();
            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && line.Contains('='))
                {
                    int split = line.IndexOf('=');
                    m_stored[(section, line.Substring(0, split).Trim())] = line.Substring(split + 1).Trim();
                }
            }
            foreach (ConfigEntryBase entry in m_entries)
                if (m_stored.TryGetValue((entry.Section, entry.Key), out string text))
                    entry.Load(Read(text, entry.SettingType));
        }

        public void Save()
        {
            foreach (ConfigEntryBase entry in m_entries) m_stored[(entry.Section, entry.Key)] = Write(entry.BoxedValue);
            var text = new StringBuilder();
            foreach (var section in m_stored.Keys.GroupBy(k => k.Item1).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                text.Append('[').Append(section.Key).Append("]\n\n");
                foreach (var key in section)
                {
                    ConfigEntryBase entry = m_entries.FirstOrDefault(e => e.Section == key.Item1 && e.Key == key.Item2);
                    if (entry != null)
                    {
                        text.Append("## ").Append(entry.Description?.Description).Append('\n');
                        text.Append("# Setting type: ").Append(entry.SettingType.Name).Append('\n');
                        text.Append("# Default value: ").Append(Write(entry.DefaultValue)).Append('\n');
                        if (entry.Description?.AcceptableValues != null) text.Append(entry.Description.AcceptableValues.ToDescriptionString()).Append('\n');
                    }
                    text.Append(key.Item2).Append(" = ").Append(m_stored[key]).Append("\n\n");
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            File.WriteAllText(ConfigFilePath, text.ToString());
        }

        internal static string Write(object value) => value switch
        {
            float f => f.ToString(CultureInfo.InvariantCulture),
            bool b => b ? "true" : "false",
            _ => value?.ToString() ?? ""
        };

        /// <summary>
        /// Converts only float, bool and KeyboardShortcut and passes any other type the raw string,
        /// whereas BepInEx converts many more types through its type converter.
        /// </summary>
        internal static object Read(string text, Type type) =>
            type == typeof(float) ? float.Parse(text, CultureInfo.InvariantCulture) :
            type == typeof(bool) ? bool.Parse(text) :
            type == typeof(KeyboardShortcut) ? KeyboardShortcut.Deserialize(text) :
            (object)text;
    }

    /// <summary>A main key and the modifier keys that must be held with it, written "Main + Modifier".</summary>
    public struct KeyboardShortcut
    {
        private readonly KeyCode[] m_keys;
        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers) { m_keys = new[] { mainKey }.Concat(modifiers).ToArray(); }
        public KeyCode MainKey => m_keys?[0] ?? KeyCode.None;
        public IEnumerable<KeyCode> Modifiers => m_keys?.Skip(1) ?? Enumerable.Empty<KeyCode>();

        /// <summary>
        /// Ignores other keys held at the same time; BepInEx's IsDown also requires that no other
        /// key it checks is held.
        /// </summary>
        public bool IsDown() => MainKey != KeyCode.None && Input.GetKeyDown(MainKey) && Modifiers.All(Input.GetKey);

        public override string ToString() => MainKey == KeyCode.None ? "Not set" : string.Join(" + ", m_keys);

        public static KeyboardShortcut Deserialize(string text)
        {
            KeyCode[] keys = text.Split('+').Select(k => k.Trim()).Where(k => Enum.TryParse(k, out KeyCode _))
                .Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k)).ToArray();
            return keys.Length == 0 ? new KeyboardShortcut(KeyCode.None) : new KeyboardShortcut(keys[0], keys.Skip(1).ToArray());
        }
    }
}
