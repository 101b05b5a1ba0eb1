// Stand-in for the Godot engine, not the real GodotSharp: the error codes that calls return.
namespace Godot;

public enum Error
{
    Ok = 0,
    Failed = 1,
}
