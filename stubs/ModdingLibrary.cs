// Stand-in for the modding library (PEAKLib.Core, PEAKLib.Items, PEAKLib.Items.UnityEditor). It is
// not the library: a bundle is a plain text file beside the plugin's assembly, one line per asset,
// "Name" or "Name: sound, sound, ...", and each asset becomes an item prefab of that name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using PEAKLib.Items.UnityEditor;
using Photon.Pun;
using UnityEngine;

namespace PEAKLib.Core
{
    public static class BundleLoader
    {
        public static void LoadBundleWithName(BaseUnityPlugin plugin, string fileName, Action<PeakBundle> onLoaded)
        {
            string folder = Path.GetDirectoryName(plugin.GetType().Assembly.Location);
            onLoaded(new PeakBundle(File.ReadAllLines(Path.Combine(folder, fileName))));
        }
    }

    public class PeakBundle
    {
        private readonly Dictionary<string, object> assets = new();

        internal PeakBundle(string[] lines)
        {
            foreach (string line in lines.Where(line => line.Trim() != ""))
            {
                string[] parts = line.Split(':');
                GameObject prefab = new(parts[0].Trim());
                prefab.AddComponent<Item>();
                if (parts.Length > 1)
                {
                    prefab.AddComponent<ItemUseFeedback>().equip = parts[1].Split(',').Select(sound => new SFX_Instance { name = sound.Trim() }).ToArray();
                }
                UnityItemContent content = new() { ItemPrefab = prefab };
                assets[prefab.name] = content;
                Mod.Content.Add(content);
            }
        }

        public ModDefinition Mod { get; } = new();

        /// <summary>Throws when the bundle has no asset of that name.</summary>
        public T LoadAsset<T>(string name) => (T)assets[name];
    }

    public class ModDefinition
    {
        public List<UnityItemContent> Content { get; } = new();
    }
}

namespace PEAKLib.Items
{
    public static class ItemRegistration
    {
        /// <summary>Registers the mod's item prefabs under their names, where PhotonNetwork finds them.</summary>
        public static void RegisterContent(this PEAKLib.Core.ModDefinition mod)
        {
            foreach (UnityItemContent content in mod.Content) PhotonNetwork.prefabs[content.ItemPrefab.name] = content.ItemPrefab;
        }
    }
}

namespace PEAKLib.Items.UnityEditor
{
    public class UnityItemContent
    {
        public GameObject ItemPrefab;
    }
}
