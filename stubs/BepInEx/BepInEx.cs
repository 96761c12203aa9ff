// Plain stand-in for the BepInEx 5 loader: what SylaVan calls, without Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public readonly string GUID, Name;
        /// <summary>
        /// The version argument is dropped here, while the BepInEx attribute keeps it as a Version.
        /// </summary>
        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; }
    }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency }
        public BepInDependency(string guid, DependencyFlags flags) { }
    }

    public abstract class BaseUnityPlugin
    {
        protected readonly ManualLogSource Logger;
        protected readonly ConfigFile Config;

        protected BaseUnityPlugin()
        {
            var plugin = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(plugin.Name);
            Config = new ConfigFile("BepInEx/config/" + plugin.GUID + ".cfg", true);
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _source;
        public ManualLogSource(string source) => _source = source;
        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);

        private void Log(string level, object data) => Console.WriteLine("[" + level + ": " + _source + "] " + data);
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDefinition
    {
        /// <summary>
        /// There is no value equality here, unlike BepInEx, so dictionary lookups match only the
        /// same instance.
        /// </summary>
        public readonly string Section, Key;
        internal ConfigDefinition(string section, string key) { Section = section; Key = key; }
    }

    public abstract class ConfigEntryBase
    {
        internal ConfigFile ConfigFile;
        internal string Description;
        public abstract Type SettingType { get; }
        public abstract object BoxedValue { get; set; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        private T _value;
        /// <summary>
        /// This saves on every set, even of an equal value, while BepInEx skips equal values and
        /// saves only when SaveOnConfigSet is on.
        /// </summary>
        public T Value { get => _value; set { _value = value; ConfigFile.Save(); } }
        public override Type SettingType => typeof(T);
        public override object BoxedValue { get => _value; set => Value = (T)value; }
    }

    public class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _saved = new Dictionary<string, string>();
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> _entries = new Dictionary<ConfigDefinition, ConfigEntryBase>();

        public ConfigFile(string path, bool saveOnInit)
        {
            _path = Path.GetFullPath(path);
            var section = "";
            foreach (var line in File.Exists(_path) ? File.ReadAllLines(_path) : new string[0])
            {
                var at = line.IndexOf('=');
                if (line.StartsWith("[")) section = line.Trim();
                else if (at > 0 && line[0] != '#') _saved[section + line.Remove(at).Trim()] = line.Substring(at + 1).Trim();
            }
            if (saveOnInit) Save();
        }

        public IEnumerable<ConfigDefinition> Keys => _entries.Keys;
        public ConfigEntryBase this[ConfigDefinition key] => _entries[key];

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { ConfigFile = this, Description = description };
            _entries.Add(new ConfigDefinition(section, key), entry);
            entry.Value = _saved.TryGetValue("[" + section + "]" + key, out var text)
                ? (T)(typeof(T).IsEnum ? Enum.Parse(typeof(T), text) : Convert.ChangeType(text, typeof(T)))
                : defaultValue;
            return entry;
        }

        internal void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            // Saved lines with no bound entry are lost here, while BepInEx writes such orphaned
            // entries back.
            File.WriteAllText(_path, string.Concat(_entries.GroupBy(e => e.Key.Section).Select(section => "[" + section.Key + "]\n"
                + string.Concat(section.Select(e => "\n## " + e.Value.Description + "\n" + e.Key.Key + " = "
                    + (e.Value.BoxedValue is bool on ? on ? "true" : "false" : e.Value.BoxedValue) + "\n")) + "\n")));
        }
    }
}
