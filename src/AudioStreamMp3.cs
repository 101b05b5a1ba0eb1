using Godot;

/// <summary>
/// An MP3 voice clip; the enemies' name call-outs are lists of these.
/// </summary>
public partial class AudioStreamMp3 : AudioStream
{
}
