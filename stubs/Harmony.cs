// Stand-in for the one member of the mod loader's Harmony fork that the real Lib.Harmony lacks.
namespace HarmonyLib;
public static class HarmonyExtensions
{
    public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
}
