/*
 * Checks the plug-in's own machinery rather than single hats. This covers config binding and asset
 * bundles at Awake, the key read from a config file by a separate process, and the delay before a
 * worn hat is set up. It also covers patch removal at the Airport and the HUD cooldown bars. Every
 * test runs in the shared World, so Awake has already run, with no config file, before any test
 * here.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CosmeticBuffs.Tests;

public class PluginTests : World
{
    [Fact]
    public void AwakeBindsTheKeyAndRegistersEveryBundle()
    {
        // With no config file present, the key defaults to Z and is written out to the file.
        Assert.Equal(KeyCode.Z, PluginConfig.keycode.Value);
        Assert.Contains("Ability Keybind = Z", File.ReadAllText(ConfigPath));
        Assert.Equal("Ready", Plugin.audClips[0].name);
        Assert.Equal("Drinking", Plugin.audClips[11].name);
        string[] items = { "HatMagicBean", "SPotion1", "SPotion6", "LPotion1", "LPotion3", "Stamina Vial", "AUDIO" };
        // Every listed name must be registered, so InstantiateItem returns an object carrying an
        // Item.
        Assert.All(items, name => Assert.NotNull(PhotonNetwork.InstantiateItem(name, Vector3.zero, Quaternion.identity).GetComponent<Item>()));
        Assert.All(Plugin.lilPotionPrefabs.Concat(Plugin.bigPotionPrefabs), Assert.NotNull);
    }

    [Fact]
    public void TheKeyWrittenInTheConfigFileFiresAbilities()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
        File.WriteAllText(Path.Combine(folder, ConfigPath), "[General]\nAbility Keybind = X\n");
        // Example.dll runs with ScoutmasterHat in a fresh temporary folder whose config binds X,
        // so the key must come from the file rather than the default.
        ProcessStartInfo start = new("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Example.dll")}\" ScoutmasterHat")
        {
            WorkingDirectory = folder,
            RedirectStandardOutput = true,
        };
        using Process example = Process.Start(start);
        // The output is read to the end before WaitForExit, so a full output pipe cannot block the
        // child process.
        string output = example.StandardOutput.ReadToEnd();
        example.WaitForExit();
        Directory.Delete(folder, true);

        Assert.Contains("X pressed", output);
        Assert.Contains("data.extraStamina: 0 -> 0.25", output);
    }

    [Fact]
    public void AWornHatIsSetUpOnceAfterHalfASecond()
    {
        // After 0.4 seconds the Fedora has not yet scaled the wearer.
        Character me = Wear("Fedora", 0.4f);
        Assert.Equal(1f, me.transform.localScale.x);

        // One more second brings scale 1.233 and hunger per second 0.003.
        PlayerLoop.Run(1f);
        Assert.Equal(1.233f, me.transform.localScale.x);
        Assert.Equal(0.003f, me.refs.afflictions.hungerPerSecond, 4);
    }

    [Theory]
    [InlineData("NoSuchHat", 0.003f)]
    [InlineData("CrabHat", 0.001f)]
    public void ANameWithNoCaseIsRetriedButAHatMarkedDoneIsNot(string first, float hunger)
    {
        Character me = Wear(first);
        // Only the Fedora is left active once the first name has been handled. An unknown name is
        // retried and picks up Fedora's 0.003. CrabHat was already handled, so its 0.001 stays.
        foreach (Renderer hat in me.refs.customization.refs.playerHats) hat.gameObject.SetActive(hat.name == "Fedora");
        PlayerLoop.Run(0.1f);

        Assert.Equal(hunger, me.refs.afflictions.hungerPerSecond, 4);
    }

    [Fact]
    public void TheAirportRemovesEveryPatchAndTheNextLevelSetsTheHatUpAgain()
    {
        Character me = Wear("DesertHat");
        SceneManager.LoadScene("Airport");
        PlayerLoop.RunFrame(0.02f);
        // No patched method may keep any owner, so the full 0.2 of Heat is added.
        Assert.DoesNotContain(Harmony.GetAllPatchedMethods(), method => Harmony.GetPatchInfo(method).Owners.Any());
        me.refs.afflictions.AddStatus(CharacterAfflictions.STATUSTYPE.Heat, 0.2f);
        Assert.Equal(0.2f, me.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Heat), 4);

        SceneManager.LoadScene("Level_2");
        // Level_2 plus 0.6 seconds restores the DesertHat patch, so the second 0.2 counts only
        // 0.1, and Heat goes from 0.2 to 0.3.
        PlayerLoop.Run(0.6f);
        me.refs.afflictions.AddStatus(CharacterAfflictions.STATUSTYPE.Heat, 0.2f);
        Assert.Equal(0.3f, me.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Heat), 4);
    }

    [Fact]
    public void EachAbilitySlotGetsABarBelowTheLastAndSmaller()
    {
        Wear("SpaceHelmet White");

        // Each bar is 100 units below the last and 0.1 smaller, and none carries
        // UI_UseItemProgress.
        Assert.Equal(new[] { -100f, -200f, -300f }, Bars().Select(bar => bar.GetComponent<RectTransform>().anchoredPosition.y));
        Assert.Equal(new[] { 1f, 0.9f, 0.8f }, Bars().Select(bar => MathF.Round(bar.transform.localScale.x, 3)));
        Assert.All(Bars(), bar => Assert.Null(bar.GetComponent<UI_UseItemProgress>()));
        Assert.Equal(3, Played("sound Ready"));
    }

    [Fact]
    public void TheBarFillsWithTimeUsedAndTheCampfireDrainsItThirtyTimesFaster()
    {
        Character me = Wear("ScoutmasterHat");
        Press();
        // 30.1 seconds after the press the bar is at 0.1 full, so this cooldown lasts about 300
        // seconds.
        PlayerLoop.Run(30f, 0.5f);
        Assert.Equal(0.1f, Bars()[0].fill.fillAmount, 2);

        GameObject campfire = GUIManager.instance.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(3).gameObject;
        // With the campfire object active, time counts thirty times faster. The remaining 270
        // seconds take 9. At 8.5 seconds the bar is not yet ready; at 9.5 it is, giving a second
        // Ready sound and no bar cooling.
        campfire.SetActive(true);
        PlayerLoop.Run(8.5f, 0.5f);
        Assert.Equal(1, Played("sound Ready"));
        PlayerLoop.Run(1f, 0.5f);
        campfire.SetActive(false);

        Assert.Equal(2, Played("sound Ready"));
        Assert.Equal(0, Cooling());
    }

    [Fact]
    public void AGhostsBarsAreHiddenAndItsCooldownsZeroedUntilItLives()
    {
        Character me = Wear("NumberOne");
        Press();
        // While the character is a ghost, both images of every bar are hidden.
        me.IsGhost = true;
        PlayerLoop.RunFrame(0.02f);
        Assert.All(Bars(), bar => Assert.False(bar.fill.enabled || bar.empty.enabled));

        // Living again shows the bars and zeroes every cooldown. A third Ready sound joins the two
        // from wearing.
        me.IsGhost = false;
        PlayerLoop.RunFrame(0.02f);
        Assert.All(Bars(), bar => Assert.True(bar.fill.enabled && bar.empty.enabled));
        Assert.Equal(0, Cooling());
        Assert.Equal(3, Played("sound Ready"));
    }
}
