// Stand-in for the Godot engine, not the real GodotSharp: Camera3D and its perspective projection.
namespace Godot;

public partial class Camera3D : Node3D
{
    // Vertical field of view in degrees; the viewport's height keeps it.
    public float Fov { get; set; } = 75f;

    public float Near { get; set; } = 0.05f;

    public bool Current { get; set; }

    public Vector2 UnprojectPosition(Vector3 worldPoint)
    {
        var size = GetViewport()?.GetVisibleRect().Size ?? Vector2.Zero;
        var view = GlobalTransform.AffineInverse() * worldPoint;
        // The camera looks along -Z; depth is the distance in front of it.
        float depth = -view.Z;
        float scale = size.Y / 2f / Mathf.Tan(Mathf.DegToRad(Fov) / 2f);
        return new Vector2(size.X / 2f + view.X / depth * scale, size.Y / 2f - view.Y / depth * scale);
    }

    public bool IsPositionBehind(Vector3 worldPoint)
    {
        var transform = GlobalTransform;
        return (-transform.Basis.Z).Dot(worldPoint - transform.Origin) < Near;
    }
}
