// Stand-in for the Godot engine, not the real GodotSharp: AnimationMixer and AnimationPlayer (no
// animation playback: the current animation and speed are only recorded).
namespace Godot;

public partial class AnimationMixer : Node
{
}

public partial class AnimationPlayer : AnimationMixer
{
    public string CurrentAnimation { get; set; } = string.Empty;

    public float SpeedScale { get; set; } = 1f;
}
