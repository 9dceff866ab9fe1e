/*
 * Harmony patches change game methods. Prefixes on CharacterAfflictions scale or cancel AddStatus,
 * SetStatus and AddAffliction calls, and a postfix renames mushroom items in the inventory UI.
 * Another postfix adds a rope launcher use on Interact, and the rest keep mob targeting, zombie
 * targeting and petrification off the local character. A prefix that returns false skips the
 * original method.
 */
using HarmonyLib;
using Peak.Afflictions;
using TMPro;

namespace CosmeticBuffs.Patchers
{
    [HarmonyPatch(typeof(CharacterAfflictions))]
    internal class AfflictionPatches
    {
        /// <summary>
        /// amount is taken by ref, so changing it changes what the original AddStatus applies; none
        /// of these prefixes check which character owns the instance.
        /// </summary>
        [HarmonyPatch("AddStatus")]
        [HarmonyPrefix]
        private static void LessHeatPatch(ref CharacterAfflictions.STATUSTYPE statusType, ref float amount)
        {
            if (statusType == CharacterAfflictions.STATUSTYPE.Heat) amount /= 2;
        }

        [HarmonyPatch("AddStatus")]
        [HarmonyPrefix]
        private static void MoreHeatPatch(ref CharacterAfflictions.STATUSTYPE statusType, ref float amount)
        {
            // Heat gains are raised by half, e.g. 0.2 becomes 0.3.
            if (statusType == CharacterAfflictions.STATUSTYPE.Heat) amount *= 1.5f;
        }

        [HarmonyPatch("AddStatus")]
        [HarmonyPrefix]
        private static void LessColdPatch(ref CharacterAfflictions.STATUSTYPE statusType, ref float amount)
        {
            if (statusType == CharacterAfflictions.STATUSTYPE.Cold) amount /= 2;
        }

        [HarmonyPatch("AddStatus")]
        [HarmonyPrefix]
        private static void LessInjuryPatch(ref CharacterAfflictions.STATUSTYPE statusType, ref float amount)
        {
            // Injury is divided by 1.33, e.g. 0.2 becomes about 0.15.
            if (statusType == CharacterAfflictions.STATUSTYPE.Injury) amount /= 1.33f;
        }

        [HarmonyPatch("AddStatus")]
        [HarmonyPrefix]
        private static void MuchLessInjuryPatch(ref CharacterAfflictions.STATUSTYPE statusType, ref float amount)
        {
            if (statusType == CharacterAfflictions.STATUSTYPE.Injury) amount /= 2f;
            // Cursed gains are zeroed rather than skipped, so the original still runs with 0.
            if(statusType == CharacterAfflictions.STATUSTYPE.Cursed) amount = 0;
        }

        [HarmonyPatch("AddStatus")]
        [HarmonyPrefix]
        private static bool NoInjuryPatch(ref CharacterAfflictions.STATUSTYPE statusType, ref float amount)
        {
            // Returning false cancels the whole AddStatus call for injury; other types go through.
            if (statusType == CharacterAfflictions.STATUSTYPE.Injury) return false;
            else return true;
        }

        [HarmonyPatch("SetStatus")]
        [HarmonyPrefix]
        private static void HeavyPatch(ref CharacterAfflictions.STATUSTYPE statusType, ref float amount)
        {
            // Every SetStatus on weight gets 0.125 added, so setting 0 leaves 0.125.
            if (statusType == CharacterAfflictions.STATUSTYPE.Weight) amount += 0.125f;
        }

        [HarmonyPatch("AddAffliction")]
        [HarmonyPrefix]
        private static bool NoNumbPatch(ref Affliction affliction) 
        {
            // Numb afflictions are dropped before they are added.
            if (affliction is Affliction_Numb) return false;
            else return true;
        }

        [HarmonyPatch("AddStatus")]
        [HarmonyPrefix]
        private static bool NumbStatsPatch(ref CharacterAfflictions.STATUSTYPE statusType, ref float amount)
        {
            // Injury is cut to two thirds, e.g. 0.3 becomes 0.2, while cold and heat gains are
            // cancelled.
            if(statusType == CharacterAfflictions.STATUSTYPE.Injury)
            {
                amount /= 1.5f;
                return true;
            }

            else if(statusType == CharacterAfflictions.STATUSTYPE.Cold) return false;
            else if(statusType == CharacterAfflictions.STATUSTYPE.Heat) return false;
            else return true;
        }
    }

    [HarmonyPatch(typeof(InventoryItemUI))]
    internal class UIPatches
    {
        /// <summary>
        /// Maps the effect chosen for this mushroom type to a label; values outside 0 to 9 give the
        /// fallback text.
        /// </summary>
        private static string GetRevealedName(Action_RandomMushroomEffect effect)
        {
            switch(MushroomManager.instance.mushroomEffects[effect.mushroomTypeIndex]) 
            {
                case 0:
                    return "HYPER SHROOM";

                case 1:
                    return "HASTY SHROOM";

                case 2:
                    return "SLOW-FALL SHROOM";

                case 3:
                    return "GUARDING SHROOM";

                case 4:
                    return "REJUVENATING SHROOM";

                case 5:
                    return "BEANS";

                case 6:
                    return "BLINDNESS SHROOM";

                case 7:
                    return "NAPPING SHROOM";

                case 8:
                    return "OVERGROWN SHROOM";

                case 9:
                    return "NUMBNESS SHROOM";

                default:
                    return "SOMETHING WENT HORRIBLY WRONG";
            }
        }

        [HarmonyPatch("UpdateNameText")]
        [HarmonyPostfix]
        private static void UpdateNamePatch(ref TextMeshProUGUI ___nameText, ref Item ____itemPrefab)
        {
            if(____itemPrefab != null) 
            { 
                if(____itemPrefab.gameObject.TryGetComponent<Action_RandomMushroomEffect>(out var component))
                    ___nameText.text = GetRevealedName(component);
            }
        }
    }

    [HarmonyPatch(typeof(Item))]
    internal class ItemPatches
    {
        [HarmonyPatch("Interact")]
        [HarmonyPostfix]
        private static void LauncherPatch(Item __instance)
        {
            // A rope launcher gets one more use each time it is taken up.
            if (__instance.name.StartsWith("RopeShooter")) __instance.totalUses++;
        }
    }

    internal class BotPatches
    {
        [HarmonyPatch(typeof(Mob), "TargetValid")]
        [HarmonyPostfix]
        private static void MobTargetPatch(Character target, ref bool __result)
        {
            if (target == Character.localCharacter) __result = false;
        }

        [HarmonyPatch(typeof(MushroomZombie), "SetCurrentTarget")]
        [HarmonyPrefix]
        private static bool ZombieTargetPatch(Character target)
        {
            // Returning false skips the original, so the wearer never becomes the zombie's target.
            return target != Character.localCharacter;
        }
    }

    [HarmonyPatch(typeof(CharacterData))]
    internal class DataPatches
    {
        [HarmonyPatch("SetPetrify")]
        [HarmonyPrefix]
        private static bool NoPetrifyPatch(CharacterData __instance)
        {
            // Petrify is skipped only for the local character's data, which means
            // Character.localCharacter must exist whenever SetPetrify runs.
            return __instance != Character.localCharacter.data;
        }
    }
}
