// Stand-in for the Godot engine, not the real GodotSharp: SceneTree and its frame loop, Viewport,
// Window and the offline multiplayer API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Godot;

public partial class SceneTree : GodotObject
{
    private readonly List<Action> _deferred = new();
    private readonly List<Node> _deleteQueue = new();
    private readonly List<Tween> _tweens = new();
    private readonly List<Action> _frameEnd = new();
    private readonly FrameSynchronizationContext _syncContext = new();

    internal static SceneTree Current { get; private set; }

    internal SceneTree(Vector2 windowSize)
    {
        Current = this;
        Root = new Window { Name = "root", VisibleSize = windowSize };
        Root.EnterTree(this);
        SynchronizationContext.SetSynchronizationContext(_syncContext);
    }

    public Window Root { get; }

    public Node CurrentScene { get; set; }

    public Node EditedSceneRoot { get; internal set; }

    public bool Paused { get; set; }

    public MultiplayerApi Multiplayer { get; } = new();

    public Collections.Array<Node> GetNodesInGroup(StringName group)
        => new(Root.SelfAndDescendants().Where(n => n.IsInGroup(group)));

    internal void Defer(Action action) => _deferred.Add(action);

    internal void QueueDelete(Node node)
    {
        if (!_deleteQueue.Contains(node))
            _deleteQueue.Add(node);
    }

    internal void AddTween(Tween tween) => _tweens.Add(tween);

    internal void AtFrameEnd(Action action) => _frameEnd.Add(action);

    internal void Step(double delta)
    {
        SynchronizationContext.SetSynchronizationContext(_syncContext);
        foreach (var node in Root.SelfAndDescendants().ToList())
        {
            if (GodotObject.IsInstanceValid(node) && node.IsInsideTree() && node.IsPhysicsProcessing() && node.CanProcess())
                node._PhysicsProcess(delta);
        }
        FlushDeferred();
        foreach (var node in Root.SelfAndDescendants().ToList())
        {
            if (GodotObject.IsInstanceValid(node) && node.IsInsideTree() && node.IsProcessing() && node.CanProcess())
                node._Process(delta);
        }
        foreach (var tween in _tweens.ToList())
        {
            if (!tween.Step(delta))
                _tweens.Remove(tween);
        }
        FlushDeferred();
        _syncContext.RunPending();
        FlushDeferred();
        var frameEnd = _frameEnd.ToList();
        _frameEnd.Clear();
        foreach (var action in frameEnd)
            action();
        var deleted = _deleteQueue.ToList();
        _deleteQueue.Clear();
        foreach (var node in deleted)
            node.Free();
    }

    private void FlushDeferred()
    {
        while (_deferred.Count > 0)
        {
            var calls = _deferred.ToList();
            _deferred.Clear();
            foreach (var call in calls)
                call();
        }
    }

    // Like Godot's main loop, awaited continuations resume on the frame loop.
    private sealed class FrameSynchronizationContext : SynchronizationContext
    {
        private readonly Queue<(SendOrPostCallback Callback, object State)> _pending = new();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_pending)
                _pending.Enqueue((d, state));
        }

        public void RunPending()
        {
            while (true)
            {
                (SendOrPostCallback Callback, object State) item;
                lock (_pending)
                {
                    if (!_pending.TryDequeue(out item))
                        return;
                }
                item.Callback(item.State);
            }
        }
    }
}

public partial class Viewport : Node
{
    private bool _inputHandled;

    internal Vector2 VisibleSize { get; set; }

    public World3D World3D { get; set; } = new();

    public Rect2 GetVisibleRect() => new(Vector2.Zero, VisibleSize);

    public Camera3D GetCamera3D()
    {
        var cameras = SelfAndDescendants().OfType<Camera3D>().Where(c => c.IsInsideTree()).ToList();
        return cameras.FirstOrDefault(c => c.Current) ?? cameras.FirstOrDefault();
    }

    public void SetInputAsHandled() => _inputHandled = true;

    public bool IsInputHandled() => _inputHandled;

    /// <summary>
    /// inLocalCoords is ignored, and only _Input is called, from the last node back to the first.
    /// Godot then also passes an event nobody handled to GUI controls, _ShortcutInput,
    /// _UnhandledKeyInput and _UnhandledInput.
    /// </summary>
    public void PushInput(InputEvent @event, bool inLocalCoords = false)
    {
        _inputHandled = false;
        Input.ParseInputEvent(@event);
        // The engine delivers _Input from the last node in tree order back to the first.
        foreach (var node in SelfAndDescendants().Reverse().ToList())
        {
            if (_inputHandled)
                break;
            if (node.IsInsideTree() && node.CanProcess() && node.Overrides(nameof(_Input)))
                node._Input(@event);
        }
    }
}

public partial class Window : Viewport
{
}

public partial class MultiplayerApi : RefCounted
{
    internal static readonly MultiplayerApi Offline = new();

    public enum RpcMode
    {
        Disabled = 0,
        AnyPeer = 1,
        Authority = 2,
    }

    // No network: this peer is the server (id 1) unless a host hook says otherwise.
    internal int UniqueId { get; set; } = 1;

    public int GetUniqueId() => UniqueId;

    public bool IsServer() => UniqueId == 1;

    public int GetRemoteSenderId() => 0;
}
