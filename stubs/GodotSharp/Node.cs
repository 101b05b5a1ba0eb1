// Stand-in for the Godot engine, not the real GodotSharp: Node, the scene-tree building block.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Godot;

public partial class Node : GodotObject
{
    public const long NotificationWMWindowFocusIn = 1004;
    public const long NotificationWMWindowFocusOut = 1005;

    public enum ProcessModeEnum
    {
        Inherit = 0,
        Pausable = 1,
        WhenPaused = 2,
        Always = 3,
        Disabled = 4,
    }

    public enum InternalMode
    {
        Disabled = 0,
        Front = 1,
        Back = 2,
    }

    private readonly List<Node> _children = new();
    private readonly HashSet<string> _groups = new();
    private StringName _name = string.Empty;
    private Node _parent;
    private SceneTree _tree;
    private bool _isReady;
    private bool _processing;
    private bool _physicsProcessing;
    private int _multiplayerAuthority = 1;

    public event Action TreeExiting;

    public StringName Name
    {
        get => _name;
        set => _name = _parent == null ? value : _parent.UniqueChildName(value, this);
    }

    public Node Owner { get; set; }

    public ProcessModeEnum ProcessMode { get; set; }

    public MultiplayerApi Multiplayer => _tree?.Multiplayer ?? MultiplayerApi.Offline;

    public virtual void _EnterTree() { }

    public virtual void _ExitTree() { }

    public virtual void _Ready() { }

    public virtual void _Process(double delta) { }

    public virtual void _PhysicsProcess(double delta) { }

    public virtual void _Input(InputEvent @event) { }

    public SceneTree GetTree() => _tree;

    public bool IsInsideTree() => _tree != null;

    public Node GetParent() => _parent;

    /// <summary>
    /// The includeInternal argument is ignored, and AddChild drops the internal mode, so every
    /// child counts here as an ordinary one.
    /// </summary>
    public Collections.Array<Node> GetChildren(bool includeInternal = false) => new(_children);

    public int GetChildCount(bool includeInternal = false) => _children.Count;

    public Viewport GetViewport()
    {
        for (Node node = this; node != null; node = node._parent)
        {
            if (node is Viewport viewport)
                return viewport;
        }
        return null;
    }

    public void AddChild(Node node, bool forceReadableName = false, InternalMode @internal = InternalMode.Disabled)
    {
        if (node._parent != null)
            throw new InvalidOperationException($"{node.Name} already has a parent.");
        node._name = UniqueChildName(node._name, node);
        node._parent = this;
        _children.Add(node);
        if (_tree != null)
            node.EnterTree(_tree);
    }

    public void RemoveChild(Node node)
    {
        if (node._parent != this)
            return;
        if (_tree != null)
            node.ExitTree();
        _children.Remove(node);
        node._parent = null;
    }

    public void QueueFree()
    {
        if (SceneTree.Current != null)
            SceneTree.Current.QueueDelete(this);
        else
            Free();
    }

    public override void Free()
    {
        _parent?.RemoveChild(this);
        FreeRecursive();
    }

    private void FreeRecursive()
    {
        foreach (var child in _children)
            child.FreeRecursive();
        IsFreed = true;
    }

    /// <summary>
    /// A node that is not found throws here, whereas Godot's GetNode logs an error and gives null.
    /// </summary>
    public T GetNode<T>(NodePath path) where T : class
        => GetNodeOrNull<Node>(path) as T ?? throw new InvalidOperationException($"Node not found: \"{path}\" (relative to \"{Name}\").");

    public T GetNodeOrNull<T>(NodePath path) where T : class => Resolve(path) as T;

    private Node Resolve(string path)
    {
        if (string.IsNullOrEmpty(path))
            return null;
        Node current = this;
        if (path.StartsWith('/'))
        {
            if (_tree == null)
                return null;
            current = null;
            path = path[1..];
        }
        foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            if (current == null)
                current = part == "root" ? _tree.Root : null;
            else if (part == "..")
                current = current._parent;
            else if (part != ".")
                current = current._children.FirstOrDefault(c => c._name == part);
            if (current == null)
                return null;
        }
        return current;
    }

    public void AddToGroup(StringName group, bool persistent = false) => _groups.Add(group);

    public bool IsInGroup(StringName group) => _groups.Contains((string)group);

    public void SetProcess(bool enable) => _processing = enable;

    public bool IsProcessing() => _processing;

    public void SetPhysicsProcess(bool enable) => _physicsProcessing = enable;

    public bool IsPhysicsProcessing() => _physicsProcessing;

    public bool CanProcess()
    {
        var mode = ProcessMode;
        for (Node node = _parent; mode == ProcessModeEnum.Inherit && node != null; node = node._parent)
            mode = node.ProcessMode;
        // A node outside any tree counts as unpaused and can process here, whereas Godot's
        // CanProcess returns false for it.
        bool paused = _tree?.Paused ?? false;
        return mode switch
        {
            ProcessModeEnum.Disabled => false,
            ProcessModeEnum.Always => true,
            ProcessModeEnum.WhenPaused => paused,
            _ => !paused,
        };
    }

    public int GetMultiplayerAuthority() => _multiplayerAuthority;

    public void SetMultiplayerAuthority(int id, bool recursive = true)
    {
        _multiplayerAuthority = id;
        if (recursive)
        {
            foreach (var child in _children)
                child.SetMultiplayerAuthority(id, true);
        }
    }

    public bool IsMultiplayerAuthority() => Multiplayer.GetUniqueId() == _multiplayerAuthority;

    // No other peer is connected in the stand-in, so an RPC reaches no one; it runs on this peer
    // only when its Rpc attribute sets CallLocal.
    public Error Rpc(StringName method, params Variant[] args)
    {
        var rpc = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == method)?.GetCustomAttribute<RpcAttribute>();
        if (rpc == null)
            return Error.Failed;
        if (rpc.CallLocal)
            Call(method, args);
        return Error.Ok;
    }

    public Tween CreateTween()
    {
        var tween = new Tween(this);
        (_tree ?? SceneTree.Current)?.AddTween(tween);
        return tween;
    }

    internal IEnumerable<Node> SelfAndDescendants()
    {
        yield return this;
        foreach (var child in _children.ToArray())
        {
            foreach (var node in child.SelfAndDescendants())
                yield return node;
        }
    }

    internal void PropagateNotification(int what)
    {
        _Notification(what);
        foreach (var child in _children.ToArray())
            child.PropagateNotification(what);
    }

    internal void EnterTree(SceneTree tree)
    {
        PropagateEnterTree(tree);
        PropagateReady();
    }

    private void PropagateEnterTree(SceneTree tree)
    {
        _tree = tree;
        _EnterTree();
        foreach (var child in _children.ToArray())
            child.PropagateEnterTree(tree);
    }

    private void PropagateReady()
    {
        foreach (var child in _children.ToArray())
            child.PropagateReady();
        if (_isReady || _tree == null)
            return;
        // As in the engine, an overridden callback switches its processing on before _Ready runs.
        _processing |= Overrides(nameof(_Process));
        _physicsProcessing |= Overrides(nameof(_PhysicsProcess));
        _isReady = true;
        _Ready();
    }

    internal void ExitTree()
    {
        TreeExiting?.Invoke();
        foreach (var child in _children.ToArray())
            child.ExitTree();
        _ExitTree();
        _tree = null;
    }

    internal bool Overrides(string method)
        => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public)?.DeclaringType != typeof(Node);

    private StringName UniqueChildName(string wanted, Node node)
    {
        string name = string.IsNullOrEmpty(wanted) ? node.GetType().Name : wanted;
        string candidate = name;
        for (int n = 2; _children.Any(c => c != node && c._name == candidate); n++)
            candidate = name + n;
        return candidate;
    }
}
