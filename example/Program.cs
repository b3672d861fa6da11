// Does the host's part: starts the mod, spawns the player, loads a scene, then steps on each
// surface named on the command line.
using System;
using StressLevelZero.Combat;
using StressLevelZero.Rig;
using StressLevelZero.SFX;
using StressLevelZero.VRMK;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var mod = new DynamicFootsteps.DynamicFootsteps();
        mod.OnApplicationStart();
        var rigManager = new GameObject("Player").AddComponent<RigManager>();
        mod.OnSceneWasLoaded(0, "Example");

        var locomotion = rigManager.gameWorldSkeletonRig.body.locomotion;
        foreach (var surfaceName in args)
        {
            var surface = new GameObject(surfaceName);
            // A name that parses as a Material, such as "Wood", gets ImpactProperties, and so does
            // a number such as "2", which parses as Metal. Any other name, like "Stone", leaves
            // the surface without one. Parsing is case-sensitive.
            if (Enum.TryParse(surfaceName, out ImpactPropertiesVariables.Material material))
            {
                surface.AddComponent<ImpactProperties>().material = material;
            }
            // The grounder is called directly in place of the physics engine, as if the feet had
            // landed on this surface.
            rigManager.physicsRig.physBody.feet.GetComponent<PhysGrounder>().OnCollisionEnter(new Collision(surface));

            Console.WriteLine(surfaceName + ":");
            foreach (var foot in new[] { locomotion.leftStepSfx, locomotion.rightStepSfx })
            {
                // 1 is a walk step. RunVelocitySqr + 1 = 5 is above the threshold of 4, so
                // PlayStep picks the run clips.
                foreach (var velocitySqr in new[] { 1, FootstepSFX.RunVelocitySqr + 1 })
                {
                    foot.PlayStep(velocitySqr);
                    // PlayStep only sets source.clip, so it holds the clip just picked. It is null
                    // when the chosen clip array is empty.
                    var clip = foot.source.clip;
                    Console.WriteLine($"  {foot.gameObject.name} at {velocitySqr}: " + (clip == null ? "no clip" : $"{clip.name} ({clip.samples} samples, {clip.channels} ch, {clip.frequency} Hz)"));
                }
            }
        }
    }
}
