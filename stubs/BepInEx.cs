// Stand-in for BepInEx 6 (core, Configuration, Logging and the Unity IL2CPP loader's BasePlugin): paths
// set by the host's part, a config file of [Section] / Key = Value lines, console logging.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using Il2CppInterop.Runtime.InteropTypes;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; Version = version; }

        public string GUID { get; }

        public string Name { get; }

        public string Version { get; }
    }

    public static class Paths
    {
        public static string GameRootPath { get; set; }

        public static string BepInExRootPath { get; set; }

        public static string ConfigPath => Path.Combine(BepInExRootPath, "config");
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public string SourceName { get; }

        private void Write(string level, object data) => Console.WriteLine($"[{level,-7}:{SourceName,10}] {data}");

        public void LogError(object data) => Write("Error", data);
    }

    public static class Logger
    {
        public static ManualLogSource CreateLogSource(string sourceName) => new(sourceName);
    }
}

namespace BepInEx.Configuration
{
    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        /// <summary>
        /// This stub accepts any pair, even a minimum above the maximum, whereas BepInEx throws an
        /// ArgumentException unless the minimum is lower than the maximum.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue) { MinValue = minValue; MaxValue = maxValue; }

        public T MinValue { get; }

        public T MaxValue { get; }

        public override object Clamp(object value) =>
            MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;
    }

    public sealed class ConfigDescription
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
        internal ConfigFile File;

        public string Section { get; internal init; }

        public string Key { get; internal init; }

        public ConfigDescription Description { get; internal init; }

        public object DefaultValue { get; internal init; }

        internal abstract string Text { get; set; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        public T Value
        {
            get => value;
            set
            {
                var clamped = Description?.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value);
                if (Equals(this.value, clamped)) return;
                this.value = clamped;
                File?.Save();
            }
        }

        internal override string Text
        {
            get => Convert.ToString(value, CultureInfo.InvariantCulture);
            set
            {
                try { Value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture); }
                catch (FormatException) { }
            }
        }
    }

    /// <summary>Reads and writes [Section] / Key = Value lines; '#' starts a comment.</summary>
    public sealed class ConfigFile
    {
        private readonly List<ConfigEntryBase> entries = new();
        private readonly Dictionary<(string, string), string> orphans = new();

        public ConfigFile(string path, bool saveOnInit)
        {
            ConfigFilePath = path;
            Reload();
            if (saveOnInit) Save();
        }

        public string ConfigFilePath { get; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            // A key already bound with another type fails this type test, so this stub adds a
            // second entry for it, whereas BepInEx returns the existing entry cast to the
            // requested type, and that cast throws.
            if (entries.FirstOrDefault(e => e.Section == section && e.Key == key) is ConfigEntry<T> bound) return bound;
            var entry = new ConfigEntry<T> { Section = section, Key = key, Description = description, DefaultValue = defaultValue };
            entry.Value = defaultValue;
            if (orphans.Remove((section, key), out var text)) entry.Text = text;
            entry.File = this;
            entries.Add(entry);
            Save();
            return entry;
        }

        /// <summary>Reads the file again; bound entries take the values it holds.</summary>
        public void Reload()
        {
            if (!File.Exists(ConfigFilePath)) return;
            var section = "";
            foreach (var raw in File.ReadAllLines(ConfigFilePath))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith('#')) continue;
                if (line.StartsWith('[') && line.EndsWith(']')) { section = line[1..^1]; continue; }
                var split = line.IndexOf('=');
                if (split < 0) continue;
                var key = line[..split].Trim();
                var value = line[(split + 1)..].Trim();
                var entry = entries.FirstOrDefault(e => e.Section == section && e.Key == key);
                if (entry != null) entry.Text = value;
                else orphans[(section, key)] = value;
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath)!);
            using var writer = new StreamWriter(ConfigFilePath);
            foreach (var group in entries.GroupBy(e => e.Section))
            {
                writer.WriteLine($"[{group.Key}]");
                foreach (var entry in group)
                {
                    // This stub writes the description as one '#' line and nothing more, while
                    // BepInEx writes a plug-in header, marks descriptions with '##' and adds
                    // setting type and default value lines.
                    writer.WriteLine($"# {entry.Description?.Description}");
                    writer.WriteLine($"{entry.Key} = {entry.Text}");
                }
                writer.WriteLine();
            }
            foreach (var ((section, key), value) in orphans) writer.WriteLine($"[{section}]{Environment.NewLine}{key} = {value}");
        }
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        protected BasePlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Log = Logger.CreateLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), false);
        }

        public ManualLogSource Log { get; }

        public ConfigFile Config { get; }

        public abstract void Load();

        public virtual bool Unload() => false;

        /// <summary>Adds T to a GameObject that survives scene loads.</summary>
        public T AddComponent<T>() where T : Il2CppObjectBase
        {
            // This stub only creates the hidden host object and adds T, whereas BepInEx first
            // registers T with the IL2CPP runtime when it is not yet registered.
            var host = new UnityEngine.GameObject(typeof(T).FullName) { hideFlags = UnityEngine.HideFlags.HideAndDontSave };
            UnityEngine.Object.DontDestroyOnLoad(host);
            return (T)(object)host.AddComponent(typeof(T));
        }
    }
}
