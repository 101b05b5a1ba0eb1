/*
 * Checks GruntEnemy instances from TestScenes inside a test tree: what they set up on joining the
 * tree, which clip and speed the AI move input selects, how aim pitch bends the spine, the voice
 * bark and its cooldown, editor-only debug spheres, the order of saved state, and death followed
 * by revive. Spawn adds a grunt, a fresh one by default, under the root; most tests then step
 * frames and read nodes under Model.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Arena2006.Core;
using Arena2006.Entities.Enemy.Behaviors;
using Arena2006.Entities.Enemy.Weapons;
using Arena2006.Entities.Weapons;
using Godot;
using Xunit;

public class GruntEnemyTests
{
    static GruntEnemy Spawn(SceneTree tree, GruntEnemy grunt = null)
    {
        grunt ??= TestScenes.Grunt();
        tree.Root.AddChild(grunt);
        return grunt;
    }

    [Fact]
    public void ReadyJoinsItsOwnParts()
    {
        var tree = TestScenes.Tree();
        var (grunt, viewModel) = (TestScenes.Grunt(), new Node3D { Name = "RifleViewModel" });
        var controller = new RangedWeaponController { Name = "RangedWeaponController", UseWeapons = false };
        grunt.AddChild(controller);
        grunt.GetNode<Node>("Model").AddChild(viewModel);
        // The field is non-public, so it is set by reflection; if BaseEnemy renames it, GetField
        // returns null and SetValue throws.
        typeof(BaseEnemy).GetField("gruntPresentationSuppressed", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(grunt, true);
        var mesh = grunt.GetNode<MeshInstance3D>("Model/CharacterMesh0");
        // The material from before the grunt joins the tree, kept to prove the grunt then gets its
        // own copy instead.
        var shared = mesh.GetSurfaceOverrideMaterial(0);
        Spawn(tree, grunt);

        var own = Assert.IsType<StandardMaterial3D>(mesh.GetSurfaceOverrideMaterial(0));
        Assert.NotSame(shared, own);
        Assert.Equal(grunt.GruntColor, own.AlbedoColor);
        foreach (var (c, b) in new[] { (own.AlbedoColor.R, grunt.BaseColor.R), (own.AlbedoColor.G, grunt.BaseColor.G), (own.AlbedoColor.B, grunt.BaseColor.B) })
            Assert.InRange(c, b - grunt.ColorJitter - 1e-5f, b + grunt.ColorJitter + 1e-5f);
        Assert.NotNull(grunt.GetNodeOrNull<AudioStreamPlayer3D>("Voice"));
        Assert.NotNull(grunt.GetMovementController());
        Assert.False(viewModel.Visible);
        grunt.SetSpawnEnabled(true);
        // UseWeapons starts false and must be turned on once the grunt is spawn-enabled.
        Assert.True(controller.UseWeapons);
    }

    /// <summary>
    /// Forward sprints at 1.3, backward jogs at 1.21, sideways strafes at 1.3, no input plays
    /// nothing at 1, and phase 1 raises the forward sprint to 1.75.
    /// </summary>
    [Theory]
    [InlineData(0, 1, 0, "sprint", 1.3f)]
    [InlineData(0, -1, 0, "jog", 1.21f)]
    [InlineData(1, 0, 0, "strafe", 1.3f)]
    [InlineData(-1, 0, 0, "strafe_left", 1.3f)]
    [InlineData(0, 0, 0, "", 1f)]
    [InlineData(0, 1, 1, "sprint", 1.75f)]
    public void MoveInputPicksClipAndAimPitchPosesSpine(float x, float y, int phase, string clip, float speedScale)
    {
        var tree = TestScenes.Tree();
        var grunt = Spawn(tree);
        grunt.GetMovementController().Set(new AIInputState { MoveInput = new Vector2(x, y), Phase = phase }, grunt);
        grunt.aim_pitch = 10;
        tree.Step(1 / 60.0);

        var animation = grunt.GetNode<AnimationPlayer>("Model/GruntModel/AnimationPlayer");
        Assert.Equal(clip, animation.CurrentAnimation);
        Assert.Equal(speedScale, animation.SpeedScale, 4);
        var skeleton = grunt.GetNode<Skeleton3D>("Model/GruntModel/Rig/Skeleton3D");
        // An aim pitch of 10 must leave −1.5° on the spine bone, which is −0.15 per unit of pitch.
        Assert.Equal(-1.5f, Mathf.RadToDeg(skeleton.GetBonePoseRotation(skeleton.FindBone("mixamorig_Spine")).GetEuler().X), 3);
    }

    [Fact]
    public void BarkPlaysOnceWithinItsCooldownAtTheCamera()
    {
        var tree = TestScenes.Tree();
        tree.Root.AddChild(new Camera3D { Position = new Vector3(1, 2, 3) });
        var grunt = TestScenes.Grunt();
        var line = new AudioStreamMP3();
        grunt.heyNames1.Add(line);
        var voice = Spawn(tree, grunt).GetNode<AudioStreamPlayer3D>("Voice");

        grunt.RpcGruntVoiceBark(0);
        Assert.True(voice.Playing);
        Assert.Same(line, voice.Stream);
        Assert.Equal(new Vector3(1, 2, 3), voice.GlobalPosition);
        voice.Stop();
        // Stop only silences the player; the second bark, soon after the first, is still held back
        // by the cooldown.
        grunt.RpcGruntVoiceBark(2);
        Assert.False(voice.Playing);
    }

    [Fact]
    public void DebugSpheresFollowTheEditorToggle()
    {
        var tree = TestScenes.Tree();
        var grunt = Spawn(tree);
        var spheres = new[] { new GeometryDebugSphere(), new GeometryDebugSphere() };
        foreach (var sphere in spheres)
        {
            grunt.RegisterDebugSphere(sphere);
            Assert.True(sphere.Visible);
            sphere.Visible = false;
        }
        grunt.GetMovementController().Set(new AIInputState { MoveInput = new Vector2(0, 1) }, grunt);
        // With the grunt as the edited scene root, this frame runs as in the editor: the spheres
        // come back, and no clip plays despite forward input.
        tree.SetEditedSceneRoot(grunt);
        tree.Step(1 / 60.0);
        tree.SetEditedSceneRoot(null);

        Assert.All(spheres, sphere => Assert.True(sphere.Visible));
        Assert.Equal("", grunt.GetNode<AnimationPlayer>("Model/GruntModel/AnimationPlayer").CurrentAnimation);
    }

    [Fact]
    public void SaveStepWritesTheBaseThenEveryListedField()
    {
        var grunt = Spawn(TestScenes.Tree());
        var source = File.ReadAllText(ProjectSettings.GlobalizePath("res://src/GruntEnemy.Serialization.cs"));
        // Collects X from each AddProperty(PropertyName.X in the serialization source, in source
        // order.
        var listed = Regex.Matches(source, @"AddProperty\(PropertyName\.(\w+)").Select(m => m.Groups[1].Value);

        var expected = new[] { "Health", "MaxHealth", "IsDead", "IsDormant", "spawn_enabled" }.Concat(listed);
        // Assert.Equal compares sequences in order, so the five base entries must come first,
        // followed by the listed fields in source order.
        Assert.Equal(expected, EngineHost.SaveScriptState(grunt).Keys);
    }

    [Fact]
    public void KilledGruntRevivesAliveAndProcessing()
    {
        var tree = TestScenes.Tree();
        var grunt = Spawn(tree);
        var inventory = grunt.GetNode<WeaponInventory>("WeaponInventory");
        inventory.EquippedWeapon = WeaponType.Rifle;
        grunt.SetSpawnEnabled(true);
        grunt.ApplyDamage(100, 2, WeaponType.Rifle);
        TestScenes.StepUntil(tree, () => !grunt.IsPhysicsProcessing());
        Assert.False(grunt.IsPhysicsProcessing());
        Assert.Equal(WeaponType.None, inventory.EquippedWeapon);
        // Death leaves the grunt unarmed with reloads inhibited; the revive must lift the
        // inhibition.
        Assert.True(inventory.ReloadsInhibited);

        grunt.Revive(new Vector3(4, 0, 2));
        // Longer than the death effects' 300 ms, which a revive must not start again.
        TestScenes.StepUntil(tree, () => false);
        Assert.False(grunt.IsDead);
        Assert.True(grunt.IsProcessing() && grunt.IsPhysicsProcessing());
        Assert.Equal(100f, grunt.Health);
        Assert.Equal(new Vector3(4, 0, 2), grunt.GlobalPosition);
        Assert.False(inventory.ReloadsInhibited);
    }
}
