// Stand-in for the BepInEx 5 loader: plug-in base class, attribute, paths, config, logging and the chain loader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            // A class without [BepInPlugin] fails here with a NullReferenceException on info;
            // BepInEx throws an InvalidOperationException that names the class.
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }
        public ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }

    public static class Paths
    {
        public static string BepInExRootPath
        {
            get { string r = Environment.GetEnvironmentVariable("BEPINEX_ROOT"); return string.IsNullOrEmpty(r) ? Path.GetFullPath("BepInEx") : r; }
        }
        public static string PluginPath { get { return Path.Combine(BepInExRootPath, "plugins"); } }
        public static string ConfigPath { get { return Path.Combine(BepInExRootPath, "config"); } }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        /// <summary>Every line written, for a run to read back.</summary>
        public static readonly List<string> Lines = new List<string>();
        public string SourceName { get; }
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        void Log(string level, object data)
        {
            string line = "[" + level + ":" + SourceName + "] " + data;
            lock (Lines) Lines.Add(line);
            Console.WriteLine(line);
        }
        public void LogInfo(object data) { Log("Info", data); }
        public void LogDebug(object data) { Log("Debug", data); }
        public void LogWarning(object data) { Log("Warning", data); }
        public void LogError(object data) { Log("Error", data); }
    }
}

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        public string Section, Key, Description;
        internal abstract string Text { get; set; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        readonly ConfigFile file;
        T value;
        internal ConfigEntry(ConfigFile file, T value) { this.file = file; this.value = value; }
        /// <summary>
        /// Unlike BepInEx, no SettingChanged event is raised, and no acceptable-value range clamps
        /// the new value.
        /// </summary>
        public T Value
        {
            get { return value; }
            // Saves on a change, as BepInEx does with SaveOnConfigSet.
            set { if (Equals(this.value, value)) return; this.value = value; file.Save(); }
        }
        internal override string Text
        {
            get { return Convert.ToString(value, CultureInfo.InvariantCulture); }
            set { this.value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture); }
        }
    }

    public class ConfigFile
    {
        readonly string path;
        readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
        readonly Dictionary<string, string> saved = new Dictionary<string, string>();

        public ConfigFile(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (line.Length > 0 && !line.StartsWith("#") && line.Contains("="))
                {
                    int eq = line.IndexOf('=');
                    saved[section + "\n" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
        }

        /// <summary>
        /// Binding the same section and key twice adds a second entry here, which Save then writes
        /// twice; BepInEx returns the entry already bound for that key.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T>(this, defaultValue) { Section = section, Key = key, Description = description };
            string text;
            if (saved.TryGetValue(section + "\n" + key, out text)) { try { entry.Text = text; } catch (FormatException) { } }
            entries.Add(entry);
            Save();
            return entry;
        }

        /// <summary>
        /// Only bound entries are written, so values read from the file but not yet bound are lost
        /// on the first save; BepInEx keeps such orphaned entries and writes them back.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var w = new System.Text.StringBuilder();
            var sections = new List<string>();
            foreach (ConfigEntryBase e in entries) if (!sections.Contains(e.Section)) sections.Add(e.Section);
            foreach (string s in sections)
            {
                w.Append('[').Append(s).Append("]\n\n");
                foreach (ConfigEntryBase e in entries)
                    if (e.Section == s) w.Append("## ").Append(e.Description).Append('\n').Append(e.Key).Append(" = ").Append(e.Text).Append("\n\n");
            }
            File.WriteAllText(path, w.ToString());
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>Puts each [BepInPlugin] BaseUnityPlugin type of the assembly on a new GameObject, as BepInEx does at game start.</summary>
        public static List<BaseUnityPlugin> LoadPlugins(Assembly assembly)
        {
            var loaded = new List<BaseUnityPlugin>();
            foreach (Type t in assembly.GetTypes())
            {
                BepInPlugin info = t.GetCustomAttribute<BepInPlugin>();
                if (info == null || t.IsAbstract || !typeof(BaseUnityPlugin).IsAssignableFrom(t)) continue;
                // Each plugin gets a GameObject of its own here; BepInEx 5 adds every plugin as a
                // component of one shared manager GameObject.
                var go = new GameObject(info.Name);
                loaded.Add((BaseUnityPlugin)go.AddComponent(t));
            }
            return loaded;
        }
    }
}
