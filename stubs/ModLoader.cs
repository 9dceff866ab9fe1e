// Stand-in for the mod loader (BepInEx, BepInEx.Configuration, BepInEx.Logging). It is not the
// loader: a plugin is started by adding it to a GameObject, and its Config is the plain file
// BepInEx/config/<plugin GUID>.cfg under the working folder.
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class BepInPlugin : System.Attribute
    {
        /// <summary>
        /// The name and version are dropped here, while BepInEx's attribute keeps them as Name and
        /// Version.
        /// </summary>
        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
        }

        public string GUID { get; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : System.Attribute
    {
        /// <summary>
        /// The GUID is ignored here, so no load order or missing dependency is checked, unlike
        /// BepInEx.
        /// </summary>
        public BepInDependency(string dependencyGuid) { }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            Config = new ConfigFile(Path.Combine("BepInEx", "config", GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; } = new();
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource { }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string path;

        public ConfigFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Reads "key = value" under [section]; when the file lacks it, writes the default there
        /// under its description.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            List<string> lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
            int start = lines.FindIndex(line => line.Trim() == $"[{section}]");
            for (int i = start + 1; start >= 0 && i < lines.Count && !lines[i].TrimStart().StartsWith('['); i++)
            {
                string[] pair = lines[i].Split('=', 2);
                if (pair.Length == 2 && pair[0].Trim() == key)
                {
                    return new ConfigEntry<T>((T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(pair[1].Trim()));
                }
            }

            if (start < 0)
            {
                lines.Add($"[{section}]");
                start = lines.Count - 1;
            }
            lines.InsertRange(start + 1, new[] { "", $"## {description}", $"{key} = {defaultValue}" });
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            return new ConfigEntry<T>(defaultValue);
        }
    }

    public class ConfigEntry<T>
    {
        public ConfigEntry(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Read-only in this stub, while BepInEx's ConfigEntry lets Value be set at run time.
        /// </summary>
        public T Value { get; }
    }
}
