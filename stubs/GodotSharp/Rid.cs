// Stand-in for the Godot engine, not the real GodotSharp: opaque server resource id.
using System;

namespace Godot;

public partial struct Rid
{
    public Rid(ulong id)
    {
        Id = id;
    }

    public ulong Id { get; }

    public static bool operator ==(Rid a, Rid b) => a.Id == b.Id;
    public static bool operator !=(Rid a, Rid b) => a.Id != b.Id;

    public override bool Equals(object obj) => obj is Rid other && Id == other.Id;
    public override int GetHashCode() => Id.GetHashCode();
}
