// Stand-in for the Godot engine, not the real GodotSharp: Shader, materials, PackedScene and Curve3D.
using System;
using System.Collections.Generic;

namespace Godot;

public partial class Shader : Resource
{
}

public partial class Material : Resource
{
}

public partial class BaseMaterial3D : Material
{
    public Color AlbedoColor { get; set; } = new(1f, 1f, 1f);
}

public partial class StandardMaterial3D : BaseMaterial3D
{
}

public partial class PackedScene : Resource
{
    public enum GenEditState
    {
        Disabled = 0,
        Instance = 1,
        Main = 2,
        MainInherited = 3,
    }

    private sealed record PackedNode(Type Type, string Name, Transform3D? Transform, bool? Visible, List<PackedNode> Children);

    private PackedNode _root;

    public Error Pack(Node path)
    {
        _root = Record(path);
        return Error.Ok;
    }

    public T Instantiate<T>(GenEditState editState = GenEditState.Disabled) where T : class
        => (T)(object)Instantiate(editState);

    public Node Instantiate(GenEditState editState = GenEditState.Disabled) => _root == null ? null : Build(_root);

    /// <summary>
    /// Keeps only each node's type and name, plus transform and visibility for a Node3D, and
    /// records every child. Godot packs all stored properties and only the nodes owned by the
    /// packed root.
    /// </summary>
    private static PackedNode Record(Node node)
    {
        var spatial = node as Node3D;
        var children = new List<PackedNode>();
        foreach (var child in node.GetChildren())
            children.Add(Record(child));
        return new PackedNode(node.GetType(), node.Name, spatial?.Transform, spatial?.Visible, children);
    }

    private static Node Build(PackedNode packed)
    {
        var node = (Node)Activator.CreateInstance(packed.Type, true);
        node.Name = packed.Name;
        if (node is Node3D spatial)
        {
            spatial.Transform = packed.Transform.Value;
            spatial.Visible = packed.Visible.Value;
        }
        foreach (var child in packed.Children)
            node.AddChild(Build(child));
        return node;
    }
}

public partial class Curve3D : Resource
{
    private readonly List<Vector3> _points = new();

    // Handles are accepted but not used: the baked curve is the polyline through the points.
    public void AddPoint(Vector3 position, Vector3 @in = default, Vector3 @out = default, int index = -1)
    {
        if (index < 0 || index >= _points.Count)
            _points.Add(position);
        else
            _points.Insert(index, position);
    }

    public float GetBakedLength()
    {
        float length = 0f;
        for (int i = 1; i < _points.Count; i++)
            length += _points[i - 1].DistanceTo(_points[i]);
        return length;
    }
}
