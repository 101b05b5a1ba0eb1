// Stand-in for the Godot engine, not the real GodotSharp: the script attributes and PropertyHint.
using System;

namespace Godot;

public enum PropertyHint
{
    None = 0,
    Range = 1,
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class ExportAttribute : Attribute
{
    /// <summary>
    /// The hint and hintString arguments are dropped here, whereas Godot's ExportAttribute keeps
    /// them as Hint and HintString.
    /// </summary>
    public ExportAttribute(PropertyHint hint = PropertyHint.None, string hintString = "") { }
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
public sealed class ExportGroupAttribute : Attribute
{
    public ExportGroupAttribute(string name, string prefix = "") { }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class GlobalClassAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Class)]
public sealed class ToolAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Method)]
public sealed class RpcAttribute : Attribute
{
    public RpcAttribute(MultiplayerApi.RpcMode mode = MultiplayerApi.RpcMode.Authority) => Mode = mode;

    public MultiplayerApi.RpcMode Mode { get; }

    public bool CallLocal { get; init; }
}
