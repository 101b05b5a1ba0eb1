using Godot;

// Builds nodes as the game's scenes would, for the tests.
static class TestScenes
{
    public static SceneTree Tree()
    {
        var tree = EngineHost.CreateTree(new Vector2(1920, 1080));
        tree.CurrentScene = tree.Root;
        return tree;
    }

    // Steps empty frames until done holds (at most 2 s of real time), for what the game runs on a
    // real-time Task.Delay.
    public static void StepUntil(SceneTree tree, Func<bool> done)
        => SpinWait.SpinUntil(() => { tree.Step(0); Thread.Sleep(5); return done(); }, 2000);

    public static GruntEnemy Grunt(Vector3 position = default) => ArenaScenes.Grunt("Grunt", position);
}
