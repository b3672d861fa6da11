// Stand-in for MelonLoader, the game's mod loader; UserData is in the current folder.
using System;
using System.IO;

namespace MelonLoader
{
    public abstract class MelonMod
    {
        public virtual void OnApplicationStart()
        {
        }

        public virtual void OnSceneWasLoaded(int buildIndex, string sceneName)
        {
        }
    }

    public static class MelonLogger
    {
        public static void Error(string txt) => Console.WriteLine("[ERROR] " + txt);
    }

    public static class MelonUtils
    {
        public static string UserDataDirectory => Path.Combine(Directory.GetCurrentDirectory(), "UserData");
    }
}
