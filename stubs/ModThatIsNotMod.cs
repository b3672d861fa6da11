// Replacement for ModThatIsNotMod, a mod library that can't be had here: finds the player's
// rig and hooks the game's methods through Harmony.
using System.Reflection;
using HarmonyLib;
using StressLevelZero.Rig;
using UnityEngine;

namespace ModThatIsNotMod
{
    public static class Player
    {
        public static GameObject GetRigManager() => Object.FindObjectOfType<RigManager>()?.gameObject;
    }

    public static class Hooking
    {
        static readonly Harmony harmony = new Harmony("ModThatIsNotMod.Hooking");

        public static void CreateHook(MethodInfo original, MethodInfo hook, bool isPrefix)
        {
            var patch = new HarmonyMethod(hook);
            harmony.Patch(original, isPrefix ? patch : null, isPrefix ? null : patch);
        }
    }
}
