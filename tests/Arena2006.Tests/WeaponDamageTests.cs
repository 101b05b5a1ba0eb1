using System;
using System.IO;
using System.Threading;
using Godot;
using Xunit;

public class WeaponDamageTests
{
    // A target that takes damage only through its apply_damage/is_dead methods.
    class Crate : Node3D
    {
        public int Taken;
        public void apply_damage(int amount, long instigator, int weapon) => Taken += amount;
        public bool is_dead() => Taken >= 50;
    }

    static bool Hit(Node collider, int amount, out bool kill)
        => WeaponDamageAdapter.TryApplyDamage(collider, amount, 2, WeaponType.Rifle, out kill, Vector3.Forward);

    /// <summary>
    /// Restores the console in finally, so a failing assertion inside the action doesn't leave
    /// later output captured.
    /// </summary>
    static string Log(Action action)
    {
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); } finally { Console.SetOut(console); }
        return log.ToString();
    }

    [Fact]
    public void HitsGruntsPlayersAndApplyDamageNodes()
    {
        // Turns on the debug lines that the log assertions below look for.
        EngineHost.SetUserArgs("--combat-debug");
        var tree = TestScenes.Tree();
        var (grunt, hitbox, player, crate) = (TestScenes.Grunt(), new Node3D(), new PlayerCharacter(), new Crate());
        grunt.AddChild(hitbox);
        foreach (var node in new Node[] { grunt, player, crate })
            tree.Root.AddChild(node);
        grunt.SetSpawnEnabled(true);
        var skeleton = grunt.GetNode<Skeleton3D>("Model/GruntModel/Rig/Skeleton3D");
        int shoulder = skeleton.FindBone("mixamorig_Shoulder_Left");
        // Twists the shoulder away from identity so the reset on death can be seen.
        skeleton.SetBonePoseRotation(shoulder, new Quaternion(Vector3.Right, 1f));

        Assert.True(Hit(hitbox, 60, out var kill));
        Assert.False(kill);
        tree.Step(0.05);
        Assert.StartsWith("res://src/entities/enemy/grunt_voices/processed/grunt_hurt_0", grunt.GetNode<AudioStreamPlayer3D>("Voice").Stream.ResourcePath);
        // Second 60 brings the total to 120 against 100 health, so this hit kills.
        Assert.Contains("[Grunt.OnDeath] Grunt", Log(() => Assert.True(Hit(hitbox, 60, out kill))));
        Assert.True(kill);
        for (int i = 0; i < 5; i++)
            tree.Step(0.05);
        Assert.True(skeleton.GetBonePoseRotation(shoulder).IsEqualApprox(Quaternion.Identity));
        Assert.False(skeleton.GetNode<PhysicalBone3D>("Physical Bone Pelvis").Freeze);
        Assert.True(grunt.IsPhysicsProcessing());
        TestScenes.StepUntil(tree, () => !grunt.IsPhysicsProcessing());
        Assert.False(grunt.IsPhysicsProcessing());
        Assert.Equal(0u, grunt.CollisionLayer);
        // A settled corpse has collision layer 0 and refuses further hits.
        Assert.False(Hit(hitbox, 60, out kill));

        Assert.Contains("[BulletDbg] Damage post", Log(() => Assert.True(Hit(player, 30, out kill))));
        // 100 - 30 = 70.
        Assert.Equal(70, player.get_health());
        Assert.Equal(Vector3.Forward, player.LastHitDirection);

        // 60 passes the crate's 50 threshold.
        Assert.True(Hit(crate, 60, out kill));
        Assert.True(kill);
        Assert.Equal(60, crate.Taken);
        EngineHost.SetUserArgs();
    }

    [Fact]
    public void RefusesNullNoDamageAndCollidersTooDeep()
    {
        var grunt = TestScenes.Grunt();
        Node deep = grunt;
        for (int i = 0; i < 5; i++)
            deep.AddChild(deep = new Node());

        Assert.False(Hit(null, 10, out _));
        Assert.False(Hit(grunt, 0, out _));
        // Five nodes down is past the lookup depth, while deep's parent, four below the grunt,
        // still resolves to it.
        Assert.False(Hit(deep, 10, out _));
        Assert.Null(WeaponDamageAdapter.GetDamageTarget(deep));
        Assert.Same(grunt, WeaponDamageAdapter.GetDamageTarget(deep.GetParent()));
        Assert.Equal(100f, grunt.Health);
    }
}
