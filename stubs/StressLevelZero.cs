// Stand-in for the game (StressLevelZero.*): the player's rig, footsteps and surface materials.
// The game's concrete clips are blank placeholders.
using System.Runtime.CompilerServices;
using StressLevelZero.SFX;
using StressLevelZero.VRMK;
using UnityEngine;

namespace StressLevelZero.Combat
{
    public static class ImpactPropertiesVariables
    {
        public enum Material
        {
            Concrete = 0,
            Wood = 1,
            Metal = 2,
            Unknown = 10
        }
    }

    public class ImpactProperties : MonoBehaviour
    {
        public ImpactPropertiesVariables.Material material;
    }
}

namespace StressLevelZero.Rig
{
    // Added to a GameObject, it comes with its whole rig, as the game spawns the player.
    public class RigManager : MonoBehaviour
    {
        public PhysicsRig physicsRig = new PhysicsRig();
        public GameWorldSkeletonRig gameWorldSkeletonRig = new GameWorldSkeletonRig();
    }

    public class PhysicsRig
    {
        public PhysBody physBody = new PhysBody();
    }

    public class GameWorldSkeletonRig
    {
        public SLZ_Body body = new SLZ_Body();
    }
}

namespace StressLevelZero.VRMK
{
    public class PhysBody
    {
        public GameObject feet = new GameObject("Feet");

        public PhysBody() => feet.AddComponent<PhysGrounder>();
    }

    public class PhysGrounder : MonoBehaviour
    {
        // Physics calls this when the feet touch something.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnCollisionEnter(Collision c)
        {
        }
    }

    public class SLZ_Body
    {
        public Locomotion locomotion = new Locomotion();
    }

    public class Locomotion
    {
        public FootstepSFX leftStepSfx = new GameObject("LeftFoot").AddComponent<FootstepSFX>();
        public FootstepSFX rightStepSfx = new GameObject("RightFoot").AddComponent<FootstepSFX>();
    }
}

namespace StressLevelZero.SFX
{
    public class FootstepSFX : MonoBehaviour
    {
        // Above this squared speed a step is a run step.
        public const float RunVelocitySqr = 4;

        public AudioSource source = new AudioSource();
        public AudioClip[] walkConcrete = { AudioClip.Create("concrete_walk", 4410, 1, 44100, false) };
        public AudioClip[] runConcrete = { AudioClip.Create("concrete_run", 4410, 1, 44100, false) };
        int step;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlayStep(float velocitySqr)
        {
            var clips = velocitySqr > RunVelocitySqr ? runConcrete : walkConcrete;
            source.clip = clips.Length == 0 ? null : clips[step++ % clips.Length];
        }
    }
}
