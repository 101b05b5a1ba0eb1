// Stand-in for the Godot engine, not the real GodotSharp: CanvasItem and Control (no renderer: DrawLine
// records each line, so the host and tests can read what was drawn).
using System.Collections.Generic;

namespace Godot;

public partial class CanvasItem : Node
{
    internal readonly List<DrawnLine> DrawnLines = new();
    private bool _redrawQueued;

    public bool Visible { get; set; } = true;

    public virtual void _Draw() { }

    // Like the engine, redraws at most once per frame, at the frame's end.
    public void QueueRedraw()
    {
        var tree = GetTree();
        if (_redrawQueued || tree == null)
            return;
        _redrawQueued = true;
        tree.AtFrameEnd(() =>
        {
            _redrawQueued = false;
            if (!IsInstanceValid(this) || !IsInsideTree())
                return;
            DrawnLines.Clear();
            _Draw();
        });
    }

    public void DrawLine(Vector2 from, Vector2 to, Color color, float width = -1, bool antialiased = false)
        => DrawnLines.Add(new DrawnLine(from, to, color, width));
}

public partial class Control : CanvasItem
{
    public enum MouseFilterEnum
    {
        Stop = 0,
        Pass = 1,
        Ignore = 2,
    }

    public MouseFilterEnum MouseFilter { get; set; }

    public Vector2 Size { get; set; }
}

// Host side: one line that the stand-in renderer was asked to draw (read through EngineHost.GetDrawnLines).
public readonly record struct DrawnLine(Vector2 From, Vector2 To, Color Color, float Width);
