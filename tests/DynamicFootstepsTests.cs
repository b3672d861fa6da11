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

// Runs the mod as the host does: start with a user's Wood folder, spawn, scene load, surfaces.
public class DynamicFootstepsTests
{
    readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly DynamicFootsteps.DynamicFootsteps mod = new DynamicFootsteps.DynamicFootsteps();
    RigManager rigManager;

    public DynamicFootstepsTests()
    {
        var wood = Path.Combine(root, "UserData", "CustomFootsteps", "Wood");
        foreach (var step in new[] { "Walk", "Run" })
        {
            Directory.CreateDirectory(Path.Combine(wood, step));
            BassImporterTests.WriteWav(Path.Combine(wood, step, step + ".wav"), 1, new[] { 0.1f });
        }
        File.WriteAllText(Path.Combine(wood, "Walk", "notes.txt"), "not a sound");
        Environment.CurrentDirectory = root;
        mod.OnApplicationStart();
        LoadScene();
    }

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

    void TouchWoodAndAssertItsClips()
    {
        Touch(Material.Wood);
        foreach (var foot in Feet)
        {
            Assert.Equal("Walk", Assert.Single(foot.walkConcrete).name);
            Assert.Equal("Run", Assert.Single(foot.runConcrete).name);
        }
    }

    [Fact]
    public void SurfaceWithUserFolderGivesBothFeetItsClips()
    {
        TouchWoodAndAssertItsClips();
        Feet[1].PlayStep(FootstepSFX.RunVelocitySqr + 1);
        Assert.Equal("Run", Feet[1].source.clip.name);
    }

    [Theory]
    [InlineData(Material.Metal)]
    [InlineData(Material.Concrete)]
    [InlineData(null)]
    public void SurfaceWithoutUserFolderOrImpactPropertiesGivesConcreteBack(Material? material)
    {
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
        LoadScene();
        TouchWoodAndAssertItsClips();
    }
}
