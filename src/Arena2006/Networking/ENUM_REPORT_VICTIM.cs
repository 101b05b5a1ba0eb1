using System.Collections.Generic;
using Godot;

namespace Arena2006.Networking;

public static class ENUM_REPORT_VICTIM
{
    /// <summary>
    /// Armed combatants by universal element: each entry holds the combatant's weapon settings.
    /// </summary>
    public static readonly Dictionary<int, Godot.Collections.Dictionary<StringName, Variant>> ELEMENTS_CONTENDING = new();
}
