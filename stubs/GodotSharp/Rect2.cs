// Stand-in for the Godot engine, not the real GodotSharp: 2D axis-aligned rectangle.
namespace Godot;

public partial struct Rect2
{
    public Vector2 Position { get; set; }
    public Vector2 Size { get; set; }

    public Rect2(Vector2 position, Vector2 size)
    {
        Position = position;
        Size = size;
    }

    public Rect2(float x, float y, float width, float height)
    {
        Position = new Vector2(x, y);
        Size = new Vector2(width, height);
    }
}
