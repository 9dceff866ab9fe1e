/*
 * Entry point of the mod. Awake registers the key setting and loads asset bundles for potions, a
 * bean, a stamina vial and sound effects into static fields that other classes read. Update polls
 * the active scene every frame. In a level scene, once the run timer passes 0.5, it finds the
 * local player's active hat and, by that GameObject's name, attaches a behaviour component,
 * applies Harmony patches to game methods, or both. A done flag limits this to one success until
 * the Airport scene, which clears the hat, the flag and every patch.
 */
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using PEAKLib.Core;
using PEAKLib.Items;
using PEAKLib.Items.UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;
using HarmonyLib;
using CosmeticBuffs.Patchers;

namespace CosmeticBuffs;

/// <summary>
/// BepInEx loads the two PEAKLib modules named below before this plugin, and Awake relies on their
/// bundle loader.
/// </summary>
[BepInPlugin("cosmeticbuffs.zaltebex.peak", "Cosmetic Buffs", "0.4.0")]
[BepInDependency("com.github.PEAKModding.PEAKLib.Items")]
[BepInDependency("com.github.PEAKModding.PEAKLib.Core")]
public class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// The hat GameObject handled for the current level; set back to null in the Airport scene.
    /// </summary>
    public static GameObject hat;

    internal static ManualLogSource logger;
    /// <summary>
    /// One static instance owns every patch applied in Update, so UnpatchSelf in the Airport branch
    /// removes exactly those patches and leaves other Harmony ids untouched.
    /// </summary>
    private static readonly Harmony harmony = new("com.zaltebex.hatbuffs");

    /// <summary>
    /// Sized to the bundles loaded in Awake: three large potions at indices 0-2 and six small ones
    /// at 0-5, each slot filled by its own bundle's callback.
    /// </summary>
    public static GameObject[] bigPotionPrefabs = new GameObject[3];
    public static GameObject[] lilPotionPrefabs = new GameObject[6];
    public static GameObject magicBeanPrefab;
    public static GameObject vialPrefab;
    /// <summary>
    /// Taken from the AUDIO item's equip feedback. HatAbility.ResetCD plays entry 0 and MedicHat
    /// plays entry 1, so this bundle must be loaded before either runs.
    /// </summary>
    public static SFX_Instance[] audClips;
    /// <summary>
    /// True once the current level's hat has been handled; it guards the lookup in Update and is
    /// cleared only in the Airport scene.
    /// </summary>
    private bool done = false;

    public void Awake()
    {
        // Stored statically so code outside this instance can log.
        logger = Logger;

        // Must run before any HatAbility type initializes, because HatAbility copies the key value
        // from this entry.
        PluginConfig.RegisterConfigs(Config);

        // Each bundle callback stores its item prefab in a static field and then registers the
        // bundle's content with PEAKLib; every bundle below repeats this pattern.
        BundleLoader.LoadBundleWithName(this, "hatmagicbean.peakbundle", delegate (PeakBundle peakBundle)
        {
            UnityItemContent assetOrThrow = peakBundle.LoadAsset<UnityItemContent>("HatMagicBean");
            magicBeanPrefab = assetOrThrow.ItemPrefab;

            peakBundle.Mod.RegisterContent();
        });

        // Small potion bundles 1 to 6 fill lilPotionPrefabs 0 to 5 in order.
        BundleLoader.LoadBundleWithName(this, "smallpotion1.peakbundle", delegate (PeakBundle peakBundle)
        {
            UnityItemContent assetOrThrow = peakBundle.LoadAsset<UnityItemContent>("SPotion1");
            lilPotionPrefabs[0] = assetOrThrow.ItemPrefab;
            peakBundle.Mod.RegisterContent();
        });
        BundleLoader.LoadBundleWithName(this, "smallpotion2.peakbundle", delegate (PeakBundle peakBundle)
        {
            UnityItemContent assetOrThrow = peakBundle.LoadAsset<UnityItemContent>("SPotion2");
            lilPotionPrefabs[1] = assetOrThrow.ItemPrefab;
            peakBundle.Mod.RegisterContent();
        });
        BundleLoader.LoadBundleWithName(this, "smallpotion3.peakbundle", delegate (PeakBundle peakBundle)
        {
            UnityItemContent assetOrThrow = peakBundle.LoadAsset<UnityItemContent>("SPotion3");
            lilPotionPrefabs[2] = assetOrThrow.ItemPrefab;
            peakBundle.Mod.RegisterContent();
        });
        BundleLoader.LoadBundleWithName(this, "smallpotion4.peakbundle", delegate (PeakBundle peakBundle)
        {
            UnityItemContent assetOrThrow = peakBundle.LoadAsset<UnityItemContent>("SPotion4");
            lilPotionPrefabs[3] = assetOrThrow.ItemPrefab;
            peakBundle.Mod.RegisterContent();
        });
        BundleLoader.LoadBundleWithName(this, "smallpotion5.peakbundle", delegate (PeakBundle peakBundle)
        {
            UnityItemContent assetOrThrow = peakBundle.LoadAsset<UnityItemContent>("SPotion5");
            lilPotionPrefabs[4] = assetOrThrow.ItemPrefab;
            peakBundle.Mod.RegisterContent();
        });
        BundleLoader.LoadBundleWithName(this, "smallpotion6.peakbundle", delegate (PeakBundle peakBundle)
        {
            UnityItemContent assetOrThrow = peakBundle.LoadAsset<UnityItemContent>("SPotion6");
            lilPotionPrefabs[5] = assetOrThrow.ItemPrefab;
            peakBundle.Mod.RegisterContent();
        });

        // Large potion bundles 1 to 3 fill bigPotionPrefabs 0 to 2.
        BundleLoader.LoadBundleWithName(this, "largepotion1.peakbundle", delegate (PeakBundle peakBundle)
        {
            UnityItemContent assetOrThrow = peakBundle.LoadAsset<UnityItemContent>("LPotion1");
            bigPotionPrefabs[0] = assetOrThrow.ItemPrefab;
            peakBundle.Mod.RegisterContent();
        });
        BundleLoader.LoadBundleWithName(this, "largepotion2.peakbundle", delegate (PeakBundle peakBundle)
        {
            UnityItemContent assetOrThrow = peakBundle.LoadAsset<UnityItemContent>("LPotion2");
            bigPotionPrefabs[1] = assetOrThrow.ItemPrefab;
            peakBundle.Mod.RegisterContent();
        });
        BundleLoader.LoadBundleWithName(this, "largepotion3.peakbundle", delegate (PeakBundle peakBundle)
        {
            UnityItemContent assetOrThrow = peakBundle.LoadAsset<UnityItemContent>("LPotion3");
            bigPotionPrefabs[2] = assetOrThrow.ItemPrefab;
            peakBundle.Mod.RegisterContent();
        });

        BundleLoader.LoadBundleWithName(this, "stamina_vial.peakbundle", delegate (PeakBundle peakBundle)
        {
            UnityItemContent assetOrThrow = peakBundle.LoadAsset<UnityItemContent>("Stamina Vial");
            vialPrefab = assetOrThrow.ItemPrefab;
            peakBundle.Mod.RegisterContent();
        });

        BundleLoader.LoadBundleWithName(this, "audio.peakbundle", delegate (PeakBundle peakBundle)
        {
            UnityItemContent assetOrThrow = peakBundle.LoadAsset<UnityItemContent>("AUDIO");
            // Only the sound array is kept from this item; its prefab is not stored anywhere.
            audClips = assetOrThrow.ItemPrefab.GetComponent<ItemUseFeedback>().equip;
            peakBundle.Mod.RegisterContent();
        });

    }

    public void Update()
    {
        // Read every frame; only level scenes and the Airport scene are acted on.
        string sceneName = SceneManager.GetActiveScene().name;

        if (sceneName.StartsWith("Level_"))
        {
            // Waits until the run timer exceeds 0.5 and stops once a hat has been handled. While
            // done is false, the hat lookup repeats every frame.
            if ((RunManager.Instance.TimeSinceRunStarted > 0.5) && !done)
            {
                hat = GetHat();
                if (hat != null) {
                    // A hat name not listed below leaves done false, so the lookup and this switch
                    // run again next frame.
                    switch (hat.name)
                    {
                    //crude but imo theres no better way to do this if you dont want any external dependencies
                    case "Fedora":
                        // Component-only case: the hat's Start runs before its first Update rather
                        // than inside AddComponent, so its stat changes apply from then on.
                        hat.AddComponent<FedoraHat>();
                        done = true;
                        break;

                    case "Hat.001":
                        hat.AddComponent<PropellerHat>();
                        done = true;
                        break;

                    case "StrawHat":
                        hat.AddComponent<SunHat>();
                        done = true;
                        break;

                    case "AviatorHat":
                        hat.AddComponent<AviatorHat>();
                        // Besides the component, every public AddStatus call goes through the
                        // LessColdPatch prefix until the patches are removed in the Airport scene.
                        MethodInfo original19 = typeof(CharacterAfflictions).GetMethod("AddStatus", BindingFlags.Instance | BindingFlags.Public);
                        MethodInfo patch19 = typeof(AfflictionPatches).GetMethod("LessColdPatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original19, prefix: new HarmonyMethod(patch19));
                        done = true;
                        break;

                    case "SailorHat":
                        hat.AddComponent<SailorHat>();
                        done = true;
                        break;

                    case "MedicHelmet":
                        hat.AddComponent<MedicHat>();
                        done = true;
                        break;

                    case "Midsummer":
                        hat.AddComponent<FloraRingHat>();
                        // Adds a postfix to the public UpdateNameText of the inventory item UI;
                        // the MushroomHat case below applies the same patch.
                        MethodInfo original17 = typeof(InventoryItemUI).GetMethod("UpdateNameText", BindingFlags.Instance | BindingFlags.Public);
                        MethodInfo patch17 = typeof(UIPatches).GetMethod("UpdateNamePatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original17, postfix: new HarmonyMethod(patch17));
                        done = true;
                        break;

                    case "MushroomHat":
                        hat.AddComponent<MushroomHat>();
                        MethodInfo original18 = typeof(InventoryItemUI).GetMethod("UpdateNameText", BindingFlags.Instance | BindingFlags.Public);
                        MethodInfo patch18= typeof(UIPatches).GetMethod("UpdateNamePatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original18, postfix: new HarmonyMethod(patch18));
                        done = true;
                        break;

                    // A recognised name with no effect still sets done, which ends further lookups
                    // this level; Bandana and GnomeHat behave the same way.
                    case "CrabHat":
                        done = true;
                        break;

                    case "CourierHat":
                        hat.AddComponent<SpeedrunHat>();
                        done = true;
                        break;

                    case "ScoutmasterHat":
                        hat.AddComponent<ScoutmasterHat>();
                        done = true;
                        break;

                    case "Bandana":
                        done = true;
                        break;

                    case "NinjaHeadband":

                        hat.AddComponent<NarutoHat>();
                        done = true;
                        break;

                    case "ChefHat":
                        hat.AddComponent<ChefHat>();
                        done = true;
                        break;

                    case "WizardHat":
                        hat.AddComponent<WitchHat>();
                        done = true;
                        break;

                    case "WolfEars":
                        hat.AddComponent<WolfHat>();
                        done = true;
                        break;

                    case "Crown":
                        hat.AddComponent<CrownHat>();
                        done = true;
                        break;

                    case "Goat":
                        // AddComponent does not run Start, so the dash speed set here and the slot
                        // added by AddUse are already in place when Start runs later.
                        GoatHat added = hat.AddComponent<GoatHat>();
                        added.dashSpd = 2250f;
                        added.AddUse();
                        done = true;
                        break;

                    // Both names share one SunHat whose cap is raised from 0.4 to 0.85 before its
                    // first Update, plus the LessHeatPatch prefix on AddStatus.
                    case "DesertHat":
                    case "StrawSunHat":
                        SunHat sunadd = hat.AddComponent<SunHat>();
                        sunadd.cap = 0.85f;
                        MethodInfo original = typeof(CharacterAfflictions).GetMethod("AddStatus", BindingFlags.Instance | BindingFlags.Public);
                        MethodInfo patch = typeof(AfflictionPatches).GetMethod("LessHeatPatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original, prefix: new HarmonyMethod(patch));
                        done = true;
                        break;

                    case "SunVisorHat":
                        hat.AddComponent<VisorHat>();
                        done = true;
                        break;

                    case "CowboyHat":
                        hat.AddComponent<CowboyHat>();
                        // Postfix on the public Item.Interact through ItemPatches.LauncherPatch.
                        MethodInfo original2 = typeof(Item).GetMethod("Interact", BindingFlags.Instance | BindingFlags.Public);
                        MethodInfo patch2 = typeof(ItemPatches).GetMethod("LauncherPatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original2, postfix: new HarmonyMethod(patch2));
                        done = true;
                        break;

                    // Both hood colours get the climbing component and the MoreHeatPatch prefix on
                    // AddStatus.
                    case "Ice Hood Blue":
                    case "Ice Hood Pink":
                        hat.AddComponent<IceClimbHat>();
                        MethodInfo original3 = typeof(CharacterAfflictions).GetMethod("AddStatus", BindingFlags.Instance | BindingFlags.Public);
                        MethodInfo patch3 = typeof(AfflictionPatches).GetMethod("MoreHeatPatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original3, prefix: new HarmonyMethod(patch3));
                        done = true;
                        break;

                    case "BBHat":
                        hat.AddComponent<BingBongHat>();
                        done = true;
                        break;

                    case "Racing Helmet":
                        hat.AddComponent<RacingHat>();
                        done = true;
                        break;

                    case "SpaceHelmet White":
                        hat.AddComponent<AstronautHat>();
                        done = true;
                        break;

                    // No component here, only patches: a postfix on the non-public Mob.TargetValid
                    // and a prefix on the non-public MushroomZombie.SetCurrentTarget, hence the
                    // NonPublic binding flags.
                    case "PumpkinHead":
                        MethodInfo original4 = typeof(Mob).GetMethod("TargetValid", BindingFlags.Instance | BindingFlags.NonPublic);
                        MethodInfo patch4 = typeof(BotPatches).GetMethod("MobTargetPatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original4, postfix: new HarmonyMethod(patch4));
                        MethodInfo original5 = typeof(MushroomZombie).GetMethod("SetCurrentTarget", BindingFlags.Instance | BindingFlags.NonPublic);
                        MethodInfo patch5 = typeof(BotPatches).GetMethod("ZombieTargetPatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original5, prefix: new HarmonyMethod(patch5));
                        done = true;
                        break;

                    case "MummyHat":
                        hat.AddComponent<MummyHat>();
                        done = true;
                        break;

                    case "Antlers":
                        // Reuses GoatHat with dash speed 1500 instead of 2250, sprint 1.15 and
                        // walk 0.925, and no extra AddUse call, plus the LessInjuryPatch prefix on
                        // AddStatus.
                        GoatHat antlers = hat.AddComponent<GoatHat>();
                        antlers.dashSpd = 1500f;
                        antlers.sprintSpd = 1.15f;
                        antlers.walkSpd = 0.925f;
                        MethodInfo original6 = typeof(CharacterAfflictions).GetMethod("AddStatus", BindingFlags.Instance | BindingFlags.Public);
                        MethodInfo patch6 = typeof(AfflictionPatches).GetMethod("LessInjuryPatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original6, prefix: new HarmonyMethod(patch6));
                        done = true;
                        break;

                    case "GnomeHat":
                        done = true;
                        break;

                    case "PlagueDoctor":
                        hat.AddComponent<PlagueDoctorHat>();
                        done = true;
                        break;

                    case "ClimbingHelmet":
                        hat.AddComponent<ClimbingHat>();
                        done = true;
                        break;

                    case "NumberOne":
                        hat.AddComponent<DrinkingHat>();
                        done = true;
                        break;

                    case "FlowerHat":
                        hat.AddComponent<FairyHat>();
                        done = true;
                        break;

                    case "Sprout":
                        hat.AddComponent<SproutHat>();
                        done = true;
                        break;

                    case "FlapperHat":
                        hat.AddComponent<WeirdHat>();
                        done = true;
                        break;

                    case "JesterHat":
                        hat.AddComponent<JesterHat>();
                        done = true;
                        break;

                    case "SleepyGuyHat":
                        hat.AddComponent<NapCapHat>();
                        done = true;
                        break;

                    case "ArrowHat":
                        hat.AddComponent<ArrowHat>();
                        MethodInfo original16 = typeof(CharacterAfflictions).GetMethod("AddStatus", BindingFlags.Instance | BindingFlags.Public);
                        // Adds the NoInjuryPatch prefix to AddStatus.
                        MethodInfo patch16 = typeof(AfflictionPatches).GetMethod("NoInjuryPatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original16, prefix: new HarmonyMethod(patch16));
                        done = true;
                        break;

                    case "LaurelHat":
                        hat.AddComponent<LaurelHat>();
                        done = true;
                        break;

                    case "KnightHelmet":
                        hat.AddComponent<KnightHat>();

                        // Two prefixes: HeavyPatch on SetStatus and MuchLessInjuryPatch on
                        // AddStatus. Many cases patch AddStatus, but done stays true until the
                        // Airport scene, so only one case runs between visits there.
                        MethodInfo original8 = typeof(CharacterAfflictions).GetMethod("SetStatus", BindingFlags.Instance | BindingFlags.Public);
                        MethodInfo patch8 = typeof(AfflictionPatches).GetMethod("HeavyPatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original8, prefix: new HarmonyMethod(patch8));

                        MethodInfo original7 = typeof(CharacterAfflictions).GetMethod("AddStatus", BindingFlags.Instance | BindingFlags.Public);
                        MethodInfo patch7 = typeof(AfflictionPatches).GetMethod("MuchLessInjuryPatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original7, prefix: new HarmonyMethod(patch7));
                        done = true;
                        break;

                    case "FrogHat":
                        hat.AddComponent<FrogHat>();
                        done = true;
                        break;

                    case "GothicHat":
                        hat.AddComponent<GothicHat>();
                        // Prefixes AddAffliction with NoNumbPatch and AddStatus with
                        // NumbStatsPatch.
                        MethodInfo original9 = typeof(CharacterAfflictions).GetMethod("AddAffliction", BindingFlags.Instance | BindingFlags.Public);
                        MethodInfo patch9 = typeof(AfflictionPatches).GetMethod("NoNumbPatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original9, prefix: new HarmonyMethod(patch9));

                        MethodInfo original10 = typeof(CharacterAfflictions).GetMethod("AddStatus", BindingFlags.Instance | BindingFlags.Public);
                        MethodInfo patch10 = typeof(AfflictionPatches).GetMethod("NumbStatsPatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original10, prefix: new HarmonyMethod(patch10));

                        done = true;
                        break;

                    case "StarboyHat":
                        // Patch only: a prefix on CharacterData.SetPetrify.
                        MethodInfo original13 = typeof(CharacterData).GetMethod("SetPetrify", BindingFlags.Instance | BindingFlags.Public);
                        MethodInfo patch13 = typeof(DataPatches).GetMethod("NoPetrifyPatch", BindingFlags.NonPublic | BindingFlags.Static);
                        harmony.Patch(original13, prefix: new HarmonyMethod(patch13));
                        done = true;
                        break;
                }
                }
            }
        }
        else if (sceneName == "Airport")
        {
            // Acts only after a handled level: it clears the hat and the flag so the next level
            // repeats the lookup, and removes every patch this Harmony instance applied.
            if (done)
            {
                hat = null;
                done = false;
                harmony.UnpatchSelf();
            }
        }
    }

    /// <summary>
    /// Returns the GameObject of the first active renderer in the local customization's hat list;
    /// when none is active, it falls back to entry 0 instead of returning null.
    /// </summary>
    public static GameObject GetHat()
    {
        Renderer[] playerHats = Character.localCharacter.refs.customization.refs.playerHats;

        foreach (Renderer renderer in playerHats)
        {
            if (renderer.gameObject.activeSelf)
            {
                return renderer.gameObject;
            }
        }

        return playerHats[0].gameObject;
    }
}
