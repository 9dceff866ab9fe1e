using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CosmeticBuffs.Tests;

/// <summary>
/// The one world the tests share, built as example/ builds it: the GUI, the camera and the plug-in
/// started by the loader with no config file. Each test wears a hat in a new level and leaves
/// through the Airport, which removes its patches.
/// </summary>
public abstract class World : IDisposable
{
    internal const string ConfigPath = "BepInEx/config/cosmeticbuffs.zaltebex.peak.cfg";

    static World()
    {
        if (System.IO.File.Exists(ConfigPath)) System.IO.File.Delete(ConfigPath);
        GUIManager.Create();
        new GameObject("Main Camera").AddComponent<MainCamera>();
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }

    protected static Character Wear(string hatName, float seconds = 0.6f)
    {
        foreach (Character old in Character.AllCharacters) UnityEngine.Object.Destroy(old.gameObject);
        foreach (UI_Cooldown bar in Bars()) UnityEngine.Object.Destroy(bar.gameObject);
        GameLog.Entries.Clear();
        Character me = Character.Spawn(hatName, Vector3.zero);
        SceneManager.LoadScene("Level_1");
        PlayerLoop.Run(seconds);
        return me;
    }

    protected static void Press(int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Input.PressKey(PluginConfig.keycode.Value);
            PlayerLoop.Run(0.1f);
        }
    }

    protected static List<UI_Cooldown> Bars()
    {
        Transform hud = GUIManager.instance.transform.GetChild(0);
        return Enumerable.Range(0, hud.childCount).Select(i => hud.GetChild(i).GetComponent<UI_Cooldown>()).Where(bar => bar != null).ToList();
    }

    /// <summary>How many bars show a cooldown still running.</summary>
    protected static int Cooling() => Bars().Count(bar => bar.fill.fillAmount < 1);

    protected static int Played(string entry) => GameLog.Entries.Count(e => e == entry);

    public void Dispose()
    {
        SceneManager.LoadScene("Airport");
        PlayerLoop.RunFrame(0.02f);
    }
}
