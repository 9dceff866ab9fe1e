/*
 * Binds the ability key setting under General with Z as the default; HatAbility reads the entry's
 * value.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace CosmeticBuffs;

public static class PluginConfig
{
    public static ConfigEntry<KeyCode> keycode;

    public static void RegisterConfigs(ConfigFile file)
    {
        keycode = file.Bind(
            "General",
            "Ability Keybind",
            KeyCode.Z,
            "The input set to activate a hat's ability."
        );
    }
}
