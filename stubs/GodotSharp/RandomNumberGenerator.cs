// Stand-in for the Godot engine, not the real GodotSharp: RandomNumberGenerator.
namespace Godot;

public partial class RandomNumberGenerator : RefCounted
{
}
