using System.Collections.Generic;
using Godot;

namespace Arena2006.Entities.Enemy.Behaviors;

/// <summary>
/// Named values a behavior tree shares between its nodes.
/// </summary>
public class Blackboard
{
    private readonly Dictionary<string, Variant> _values = new();

    public void Set(string key, Variant value)
    {
        _values[key] = value;
    }
}
