// Stand-in for the Godot engine, not the real GodotSharp: audio streams and the 3D stream player (no
// audio output: Play records that the player plays its stream).
namespace Godot;

public partial class AudioStream : Resource
{
}

public partial class AudioStreamGenerator : AudioStream
{
}

public partial class AudioStreamMP3 : AudioStream
{
}

public partial class AudioStreamPlayer3D : Node3D
{
    public AudioStream Stream { get; set; }

    public float VolumeDb { get; set; }

    public float UnitSize { get; set; } = 10f;

    public float MaxDistance { get; set; }

    public int MaxPolyphony { get; set; } = 1;

    public bool Playing { get; set; }

    public void Play(float fromPosition = 0) => Playing = true;

    public void Stop() => Playing = false;

}
