using Godot;
using Xunit;

public class RailPathTests
{
    static (SceneTree, Node3D, RailPath) Setup()
    {
        var tree = EngineHost.CreateTree(new Vector2(1920, 1080));
        var sceneRoot = new Node3D();
        var curve = new Curve3D();
        curve.AddPoint(Vector3.Zero);
        curve.AddPoint(new Vector3(9, 0, 0));
        var scene = new PackedScene();
        var prop = new Node3D { Name = "Post" };
        var mesh = new MeshInstance3D();
        prop.AddChild(mesh);
        mesh.Owner = prop;
        scene.Pack(prop);
        var rail = new RailPath { Curve = curve, SceneToPlace = scene };
        tree.Root.AddChild(sceneRoot);
        sceneRoot.AddChild(rail);
        tree.SetEditedSceneRoot(sceneRoot);
        return (tree, sceneRoot, rail);
    }

    static List<PathFollow3D> Place(SceneTree tree, RailPath rail)
    {
        rail.PlaceButton = true;
        Assert.False(rail.PlaceButton);
        tree.Step(0.016);
        return rail.GetChildren().OfType<PathFollow3D>().ToList();
    }

    [Fact]
    public void PlaceButtonSpacesCopiesAlongTheCurve()
    {
        var (tree, sceneRoot, rail) = Setup();
        var first = Place(tree, rail);
        Assert.Equal(Enumerable.Range(0, 10).Select(i => (float)i), first.Select(f => f.Progress));
        var copies = first.Select(f => Assert.IsType<Node3D>(Assert.Single(f.GetChildren()))).ToList();
        Assert.Equal(10, copies.Distinct().Count());
        Assert.All(first.Concat(copies), n => Assert.Same(sceneRoot, n.Owner));
        Assert.All(copies, c => Assert.Equal(("Post", 1), ((string)c.Name, c.GetChildCount())));

        rail.Count = 4;
        Assert.Equal(new[] { 0f, 3f, 6f, 9f }, Place(tree, rail).Select(f => f.Progress));
        Assert.All(first, f => Assert.False(GodotObject.IsInstanceValid(f)));
    }

    [Fact]
    public void InvalidSettingsAddNoneAndCountOnePlacesAtStart()
    {
        var (tree, _, rail) = Setup();
        Place(tree, rail);
        rail.Count = 0;
        Assert.Empty(Place(tree, rail));
        rail.Count = 1;
        Assert.Equal(new[] { 0f }, Place(tree, rail).Select(f => f.Progress));
        rail.SceneToPlace = null;
        Assert.Empty(Place(tree, rail));
    }
}
