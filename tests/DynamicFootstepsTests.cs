/*
 * Each test gets its own temp UserData tree with Walk and Run WAVs for Wood, Concrete and Stone,
 * and the current folder is pointed at it. The constructor then starts the mod and loads a scene.
 * Touch stands in for the feet landing on a floor, with or without ImpactProperties, and the tests
 * read back the clip arrays both feet hold. The tests expect one clip per step kind from each user
 * folder, named after its file, with the stray notes.txt giving none.
 */
using System;
using System.IO;
using StressLevelZero.Combat;
using StressLevelZero.Rig;
using StressLevelZero.SFX;
using StressLevelZero.VRMK;
using UnityEngine;
using Xunit;
using Material = StressLevelZero.Combat.ImpactPropertiesVariables.Material;

// The mod keeps its instance in a static field and reads the current folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the mod as the host does: start with user folders (Stone is no Material), spawn, scene
// load, surfaces.
public class DynamicFootstepsTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets a fresh random folder and sees
    /// no other test's files.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly DynamicFootsteps.DynamicFootsteps mod = new DynamicFootsteps.DynamicFootsteps();
    RigManager rigManager;

    public DynamicFootstepsTests()
    {
        foreach (var material in new[] { "Wood", "Concrete", "Stone" })
        {
            var folder = Path.Combine(root, "UserData", "CustomFootsteps", material);
            foreach (var step in new[] { "Walk", "Run" })
            {
                Directory.CreateDirectory(Path.Combine(folder, step));
                // A one-sample mono WAV; only its name matters, as the importer names the clip
                // after the file without extension, so Walk.wav gives the clip name "Walk".
                BassImporterTests.WriteWav(Path.Combine(folder, step, step + ".wav"), 1, new[] { 0.1f });
            }
            File.WriteAllText(Path.Combine(folder, "Walk", "notes.txt"), "not a sound");
        }
        // This must come before OnApplicationStart, because MelonUtils.UserDataDirectory here is
        // built from the current folder.
        Environment.CurrentDirectory = root;
        mod.OnApplicationStart();
        LoadScene();
    }

    /// <summary>
    /// This is rebuilt on each read, so after a second LoadScene it gives the new rig's feet, not
    /// the old ones.
    /// </summary>
    FootstepSFX[] Feet => new[] { rigManager.gameWorldSkeletonRig.body.locomotion.leftStepSfx, rigManager.gameWorldSkeletonRig.body.locomotion.rightStepSfx };

    void LoadScene()
    {
        rigManager = new GameObject("Player").AddComponent<RigManager>();
        mod.OnSceneWasLoaded(0, "Scene");
    }

    void Touch(Material? material)
    {
        var surface = new GameObject("Floor");
        if (material != null)
        {
            surface.AddComponent<ImpactProperties>().material = material.Value;
        }
        rigManager.physicsRig.physBody.feet.GetComponent<PhysGrounder>().OnCollisionEnter(new Collision(surface));
    }

    void TouchAndAssertUserClips(Material material)
    {
        Touch(material);
        foreach (var foot in Feet)
        {
            Assert.Equal("Walk", Assert.Single(foot.walkConcrete).name);
            Assert.Equal("Run", Assert.Single(foot.runConcrete).name);
        }
    }

    [Theory]
    [InlineData(Material.Wood)]
    [InlineData(Material.Concrete)]
    public void SurfaceWithUserFolderGivesBothFeetItsClips(Material material)
    {
        TouchAndAssertUserClips(material);
        // RunVelocitySqr + 1 = 5 is above 4, so PlayStep picks runConcrete, which now holds the
        // user's Run clip.
        Feet[1].PlayStep(FootstepSFX.RunVelocitySqr + 1);
        Assert.Equal("Run", Feet[1].source.clip.name);
    }

    [Theory]
    [InlineData(Material.Metal)]
    [InlineData(null)]
    public void SurfaceWithoutUserFolderOrImpactPropertiesGivesConcreteBack(Material? material)
    {
        // These are the placeholder arrays, taken before any touch. Touching Wood first replaces
        // them, so the test checks the switch back and not arrays that were never replaced.
        var concrete = new[] { Feet[0].walkConcrete, Feet[0].runConcrete };
        Touch(Material.Wood);
        Touch(material);
        foreach (var foot in Feet)
        {
            Assert.Equal(concrete, new[] { foot.walkConcrete, foot.runConcrete });
        }
    }

    [Fact]
    public void SecondSceneLoadKeepsSwitching()
    {
        // A second spawn makes a new rig, and the mod has to act on that one rather than the
        // first.
        LoadScene();
        TouchAndAssertUserClips(Material.Wood);
    }
}
