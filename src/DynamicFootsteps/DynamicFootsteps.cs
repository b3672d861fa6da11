/*
 * Replaces the game's footstep sounds with per-material clips loaded from user folders. At
 * startup, each CustomFootsteps subfolder named after an impact material has its Walk and Run
 * files decoded into AudioClips. These clips are stored in two dictionaries keyed by material. On
 * each scene load, the mod finds both feet's step SFX, registers the game's concrete clips as the
 * Unknown fallback, and hooks the grounder's collision handler. Each later ground collision looks
 * up the touched surface's material and writes its clips into both feet's concrete slots.
 */
using System.Collections.Generic;
using MelonLoader;
using ModThatIsNotMod;
using UnityEngine;
namespace DynamicFootsteps
{
    public class DynamicFootsteps : MelonMod
    {
        //OnApplicationStart() is one of the MelonMod's functions that is called when the application opens
        public override void OnApplicationStart()
        {
            base.OnApplicationStart();
            // The static hook methods reach the dictionaries and SFX fields only through this
            // instance.
            instance = this;

            var bassImporter = new BassImporter();

            // A subfolder whose name is not a Material enum name is skipped.
            var directories = System.IO.Directory.GetDirectories(MelonLoader.MelonUtils.UserDataDirectory + "\\CustomFootsteps", "*");

            foreach (var directory in directories)
            {

                var matDir = new System.IO.DirectoryInfo(directory);
                var matName = matDir.Name;

                // Parsing is case-sensitive, so a folder named "concrete" does not match Concrete.
                if (!System.Enum.TryParse(matName, out StressLevelZero.Combat.ImpactPropertiesVariables.Material matEnum))
                {
                    continue;
                }

                // Every material folder needs both a Walk and a Run subfolder, because
                // GetClipArray throws when either is missing.
                var walkClips = GetClipArray(directory, "Walk", bassImporter);
                var runClips = GetClipArray(directory, "Run", bassImporter);

                // Walk and run entries are always added together, so a key present in one
                // dictionary is present in the other.
                walkFootsteps.Add(matEnum, walkClips);
                runFootsteps.Add(matEnum, runClips);
            }
        }

        //this line is called when any scene is loaded.
        public override void OnSceneWasLoaded(int buildIndex, string sceneName)
        {
            var rigManager = Player.GetRigManager().GetComponent<StressLevelZero.Rig.RigManager>();

            grounder = rigManager.physicsRig.physBody.feet.GetComponent<StressLevelZero.VRMK.PhysGrounder>();

            StressLevelZero.VRMK.SLZ_Body body = rigManager.gameWorldSkeletonRig.body;
            leftFootstepSFX = body.locomotion.leftStepSfx;
            rightFootstepSFX = body.locomotion.rightStepSfx;

            // Full volume with spatialBlend 0 makes steps play as 2D sound, independent of where
            // each foot is.
            leftFootstepSFX.source.volume = 1;
            leftFootstepSFX.source.spatialBlend = 0;
            rightFootstepSFX.source.volume = 1;
            rightFootstepSFX.source.spatialBlend = 0;

            concreteWalk = leftFootstepSFX.walkConcrete;
            concreteRun = leftFootstepSFX.runConcrete;

            // The dictionaries persist across scenes, so the game's clips are added only on the
            // first load. If a user folder is named Unknown, neither Unknown nor Concrete receives
            // the game's clips.
            if (!runFootsteps.ContainsKey(StressLevelZero.Combat.ImpactPropertiesVariables.Material.Unknown))
            {
                AddStepsToDictionary(StressLevelZero.Combat.ImpactPropertiesVariables.Material.Unknown, concreteWalk, concreteRun);
                // Concrete also gets the game's clips, unless a user folder already claimed it.
                if (!runFootsteps.ContainsKey(StressLevelZero.Combat.ImpactPropertiesVariables.Material.Concrete))
                {
                    AddStepsToDictionary(StressLevelZero.Combat.ImpactPropertiesVariables.Material.Concrete, concreteWalk, concreteRun);
                }
            }


            Hooking.CreateHook(typeof(StressLevelZero.VRMK.PhysGrounder).GetMethod("OnCollisionEnter", HarmonyLib.AccessTools.all), typeof(DynamicFootsteps).GetMethod(nameof(DynamicFootsteps.OnCollisionEnter), HarmonyLib.AccessTools.all), true);

            Hooking.CreateHook(typeof(StressLevelZero.SFX.FootstepSFX).GetMethod("PlayStep", HarmonyLib.AccessTools.all), typeof(DynamicFootsteps).GetMethod(nameof(DynamicFootsteps.PlayStep), HarmonyLib.AccessTools.all), true);
        }

        public static void PlayStep(StressLevelZero.SFX.FootstepSFX __instance, ref float velocitySqr)
        {
        }

        //Method is CASE SENSITIVE. Make sure it's exactly the same, else it wont work.
        public static void OnCollisionEnter(StressLevelZero.VRMK.PhysGrounder __instance, Collision c)
        {
            var impactProperties = c.gameObject.GetComponent<StressLevelZero.Combat.ImpactProperties>();

            if (impactProperties != null)
            {
                var mat = impactProperties.material;

                // Only runFootsteps is checked, which is enough because both dictionaries share
                // keys. A material without a folder falls back to Unknown.
                if (instance.runFootsteps.ContainsKey(mat))
                {
                    instance.SwitchSteps(mat);
                }
                else
                {
                    instance.SwitchSteps(StressLevelZero.Combat.ImpactPropertiesVariables.Material.Unknown);
                }
            }
            else
            {
                instance.SwitchSteps(StressLevelZero.Combat.ImpactPropertiesVariables.Material.Unknown);
            }

        }

        public void SwitchSteps(StressLevelZero.Combat.ImpactPropertiesVariables.Material mat)
        {
            // Indexing throws KeyNotFoundException for a material never added, which is why
            // OnCollisionEnter checks the key first or passes Unknown.
            SwitchSteps(walkFootsteps[mat], runFootsteps[mat]);
        }
        public void SwitchSteps(AudioClip[] walk, AudioClip[] run)
        {
            // Both feet receive the chosen clips in their concrete slots; the game's original
            // arrays stay reachable through concreteWalk, concreteRun and the Unknown entry.
            leftFootstepSFX.runConcrete = run;
            leftFootstepSFX.walkConcrete = walk;
            rightFootstepSFX.runConcrete = run;
            rightFootstepSFX.walkConcrete = walk;
        }

        AudioClip[] GetClipArray(string matFolder, string localDir, BassImporter reader)
        {
            List<AudioClip> clips = new List<AudioClip>();
            // Every file in the folder, audio or not, is passed to ReadClip, and each rejected one
            // is logged as a failed read.
            var files = System.IO.Directory.GetFiles($"{matFolder}\\{localDir}");
            for (int i = 0; i < files.Length; i++)
            {
                var clip = ReadClip(files[i], reader);
                if (clip == null)
                {
                    MelonLogger.Error("Failed to read " + System.IO.Path.GetFileName(files[i]));
                }
                else
                {
                    clips.Add(clip);
                }
            }

            // An empty folder yields an empty array rather than null.
            return clips.ToArray();
        }
        void AddStepsToDictionary(StressLevelZero.Combat.ImpactPropertiesVariables.Material mat, AudioClip[] walk, AudioClip[] run)
        {
            walkFootsteps.Add(mat, walk);
            runFootsteps.Add(mat, run);
        }

        /// <summary>
        /// Matched with List.Contains, which is case-sensitive, so a file ending in ".WAV" is
        /// rejected.
        /// </summary>
        List<string> allowedExts = new List<string> { ".wav", ".mp3", ".ogg" };

        Dictionary<StressLevelZero.Combat.ImpactPropertiesVariables.Material, AudioClip[]> walkFootsteps = new Dictionary<StressLevelZero.Combat.ImpactPropertiesVariables.Material, AudioClip[]>();
        Dictionary<StressLevelZero.Combat.ImpactPropertiesVariables.Material, AudioClip[]> runFootsteps = new Dictionary<StressLevelZero.Combat.ImpactPropertiesVariables.Material, AudioClip[]>();

        StressLevelZero.VRMK.PhysGrounder grounder;
        StressLevelZero.SFX.FootstepSFX leftFootstepSFX;
        StressLevelZero.SFX.FootstepSFX rightFootstepSFX;
        static DynamicFootsteps instance;

        float mult = 1f;

        AudioClip[] concreteWalk;
        AudioClip[] concreteRun;

        /// <summary>
        /// Returns null both for an unsupported extension and for a failed import; only the import
        /// failure logs here, while the caller logs both cases.
        /// </summary>
        private AudioClip ReadClip(string file, BassImporter reader)
        {
            if (!allowedExts.Contains(System.IO.Path.GetExtension(file))) return null;
            // One importer decodes every file in turn, and the clip is read from its audioClip
            // after Import returns.
            reader.Import(file);
            if (reader.audioClip == null)
            {
                MelonLogger.Error("Failed to import " + System.IO.Path.GetFileName(file));
                return null;
            }
            else
            {
                //prevents unity from destroying clips
                reader.audioClip.hideFlags = HideFlags.DontUnloadUnusedAsset;
                return reader.audioClip;
            }
        }
    }
}
