// Stand-in for the one member that the mod loader's Harmony has and Lib.Harmony (the real package,
// which does all the patching) lacks.
namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
