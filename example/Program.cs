// The host's part, over the stand-ins of stubs/: builds a world, starts the plug-in as the loader
// does, wears the named hat in a level, presses the configured ability key once and prints what
// changed on the character and what was played.
// Run: dotnet run --project example -- "<hat object name>"
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CosmeticBuffs;
using HarmonyLib;
using UnityEngine;
using UnityEngine.SceneManagement;

string hatName = args.Length > 0 ? args[0] : "Fedora";

// AddComponent runs Awake at once, so the GUI tree, the camera and the character are built before
// the plug-in is added and are already in place when its Awake runs.
GUIManager.Create();
new GameObject("Main Camera").AddComponent<MainCamera>();
Character me = Character.Spawn(hatName, Vector3.zero);
new GameObject("BepInEx_Manager").AddComponent<Plugin>();
// This snapshot is taken before the level loads and the key is pressed, so the later diff shows
// only what changed afterwards. Both snapshots have the same keys, so before[key] can be indexed
// directly.
Dictionary<string, string> before = Snapshot(me);

SceneManager.LoadScene("Level_1");
// One second at the default 0.02 s step is 50 frames. The key press below lasts only the next
// frame, because each frame clears the pressed keys at its end.
PlayerLoop.Run(1f);
Input.PressKey(PluginConfig.keycode.Value);
PlayerLoop.Run(1f);

// Counts as set up when the plug-in's hat object got a HatBase component or when any Harmony patch
// still has an owner.
bool setUp = Plugin.hat.GetComponent<HatBase>() != null || Patched() > 0;
Console.WriteLine(setUp ? $"{hatName}: buff set up, {PluginConfig.keycode.Value} pressed" : $"{hatName}: no buff was set up");
foreach ((string key, string value) in Snapshot(me).Where(pair => before[pair.Key] != pair.Value))
{
    Console.WriteLine($"  {key}: {before[key]} -> {value}");
}
foreach (string entry in GameLog.Entries) Console.WriteLine($"  played: {entry}");
// The GUI root's first child is the HUD that GUIManager.Create builds. A bar whose fill is below 1
// is reported as still cooling down.
Transform hud = GUIManager.instance.transform.GetChild(0);
int slot = 0;
for (int i = 0; i < hud.childCount; i++)
{
    if (hud.GetChild(i).GetComponent<UI_Cooldown>() is UI_Cooldown bar)
    {
        Console.WriteLine($"  cooldown bar {++slot}: {Show(bar.fill.fillAmount)} of the cooldown used{(bar.fill.fillAmount < 1 ? ", cooling down" : ", ready")}");
    }
}

SceneManager.LoadScene("Airport");
PlayerLoop.RunFrame(0.02f);
Console.WriteLine($"Airport: {Patched()} methods left patched");

static Dictionary<string, string> Snapshot(Character character)
{
    Dictionary<string, string> values = new()
    {
        ["scale"] = character.transform.localScale.ToString(),
        ["voice pitch"] = Show(character.transform.GetChild(2).GetComponent<AudioSource>().pitch),
        ["force"] = character.addedForce.ToString(),
        ["held item"] = character.data.currentItem ? character.data.currentItem.name : "none",
        ["afflictions"] = string.Join(", ", character.refs.afflictions.afflictionList.Select(a => $"{a.GetType().Name} {Show(a.totalTime)} s")),
    };
    foreach (CharacterAfflictions.STATUSTYPE type in Enum.GetValues<CharacterAfflictions.STATUSTYPE>())
    {
        values[$"status {type}"] = Show(character.refs.afflictions.GetCurrentStatus(type));
    }
    // Walks every public field of CharacterRefs, plus the data object, and records only their
    // primitive fields (floats, ints, bools), so vectors and references stay out of the diff.
    IEnumerable<(string, object)> parts = typeof(CharacterRefs).GetFields().Select(f => (f.Name, f.GetValue(character.refs))).Append(("data", character.data));
    foreach ((string part, object value) in parts)
    {
        foreach (FieldInfo field in value.GetType().GetFields().Where(f => f.FieldType.IsPrimitive))
        {
            values[$"{part}.{field.Name}"] = Show(field.GetValue(value));
        }
    }
    return values;
}

static int Patched() => Harmony.GetAllPatchedMethods().Count(method => Harmony.GetPatchInfo(method).Owners.Count > 0);

// Floats print culture-invariant with up to four decimals, so 1.23456 shows as 1.2346 and 2 as 2.
static string Show(object value) => value is float f ? f.ToString("0.####", CultureInfo.InvariantCulture) : value.ToString();
