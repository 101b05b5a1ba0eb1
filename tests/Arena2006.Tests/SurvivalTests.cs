using Godot;
using Xunit;

public class SurvivalTests
{
    // The arena as its scene holds it: the autoloads, a pool of grunts, four spawn points, the
    // AIDirector and the spawner, with a survival round running at the given wave.
    static (SceneTree Tree, SurvivalMode Mode, GruntEnemy[] Grunts, Node3D Spawns, AIDirector Director) Arena(int wave, int pool, int peer = 1)
    {
        var tree = TestScenes.Tree();
        tree.SetMultiplayerPeerId(peer);
        var mode = new SurvivalMode { IsRoundActive = true, CurrentWave = wave };
        tree.Root.AddChild(new NetworkController { Name = "NetworkController" });
        tree.Root.AddChild(new GameModeManager { ActiveMode = mode });
        var director = new AIDirector { Name = "AIDirector" };
        tree.Root.AddChild(director);
        var spawns = new Node3D { Name = "SurvivalEnemySpawns" };
        for (int i = 0; i < 4; i++)
            spawns.AddChild(new Node3D { Name = $"Spawn{i}", Position = new Vector3(8 * i, 0, -20) });
        tree.Root.AddChild(spawns);
        var grunts = new GruntEnemy[pool];
        for (int i = 0; i < pool; i++)
            tree.Root.AddChild(grunts[i] = TestScenes.Grunt(new Vector3(i, 0, 30)));
        tree.Root.AddChild(new SurvivalEnemySpawner());
        return (tree, mode, grunts, spawns, director);
    }

    static void Run(SceneTree tree, double seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 10); i++)
            tree.Step(0.1);
    }

    static GruntEnemy[] Alive(GruntEnemy[] grunts) => grunts.Where(g => !g.IsDead && !g.IsDormant).ToArray();

    [Fact]
    public void WavesReviveArmedGruntsAtSpawnPointsUpToTheTarget()
    {
        var (tree, mode, grunts, spawns, director) = Arena(1, 6);
        Run(tree, 0.9);
        Assert.Empty(Alive(grunts));
        Run(tree, 0.3);
        Assert.Single(Alive(grunts));
        Run(tree, 7.7);
        Assert.Single(Alive(grunts));
        Run(tree, 0.4);
        Assert.Equal(2, Alive(grunts).Length);
        Run(tree, 20);
        Assert.Equal(2, Alive(grunts).Length);

        var (victim, survivor) = (Alive(grunts)[0], Alive(grunts)[1]);
        victim.ApplyDamage(100, 2, WeaponType.Rifle);
        // The dead body is laid down 300 ms (real time) after the death; no game time passes meanwhile.
        TestScenes.StepUntil(tree, () => !victim.IsPhysicsProcessing());
        Run(tree, 7.8);
        Assert.Equal(new[] { survivor }, Alive(grunts));
        Run(tree, 0.4);
        var revived = Alive(grunts).Single(g => g != survivor);
        Assert.Contains(revived.GlobalPosition, spawns.GetChildren().Select(p => ((Node3D)p).GlobalPosition));
        Assert.True(revived.IsProcessing() && revived.IsPhysicsProcessing() && revived.Health == 100);
        Assert.Equal(WeaponType.Rifle, revived.GetWeaponInventory().EquippedWeapon);
        Assert.Contains(revived, director.RegisteredGrunts);

        mode.CurrentWave = 3;
        Run(tree, 1.2);
        Assert.Equal(3, Alive(grunts).Length);
        Assert.Equal(WeaponType.Smg, Alive(grunts).Except(new[] { survivor, revived }).Single().GetWeaponInventory().EquippedWeapon);
        Run(tree, 30);
        Assert.Equal(5, Alive(grunts).Length);

        mode.IsRoundActive = false;
        tree.Step(0.1);
        Assert.All(grunts, g => Assert.True(g.IsDormant));
        // A new round spawns pooled grunts again: each is listed once, until it leaves the tree.
        mode.IsRoundActive = true;
        Run(tree, 30);
        Assert.Equal(5, Alive(grunts).Length);
        Assert.Equal(director.RegisteredGrunts.Distinct(), director.RegisteredGrunts);
        revived.QueueFree();
        tree.Step(0.1);
        Assert.DoesNotContain(revived, director.RegisteredGrunts);

        var client = Arena(1, 6, peer: 2);
        Run(client.Tree, 20);
        Assert.Empty(Alive(client.Grunts));
    }

    // Each wave's target of live grunts, its burst and its interval, observed through spawning; while
    // the target is met the timer stands, so a lost grunt is replaced one whole interval later.
    [Theory]
    [InlineData(1, 2, 1, 8.0)]
    [InlineData(2, 3, 1, 6.5)]
    [InlineData(3, 5, 1, 4.0)]
    [InlineData(4, 6, 1, 3.65)]
    [InlineData(6, 8, 2, 2.95)]
    [InlineData(8, 10, 3, 2.25)]
    [InlineData(12, 12, 3, 1.25)]
    public void WaveTargetBurstAndInterval(int wave, int target, int burst, double interval)
    {
        var (tree, _, grunts, _, _) = Arena(wave, 13);
        Run(tree, 1.2);
        Assert.Equal(burst, Alive(grunts).Length);
        Run(tree, interval - 0.3);
        Assert.Equal(burst, Alive(grunts).Length);
        Run(tree, 0.4);
        Assert.Equal(Math.Min(2 * burst, target), Alive(grunts).Length);
        Run(tree, 60);
        Assert.Equal(target, Alive(grunts).Length);

        Alive(grunts)[0].SetSpawnEnabled(false);
        Run(tree, interval - 0.2);
        Assert.Equal(target - 1, Alive(grunts).Length);
        Run(tree, 0.4);
        Assert.Equal(target, Alive(grunts).Length);
    }
}
