using System.Collections.Generic;
using Godot;

/// <summary>
/// Keeps the grunts that are taking part in the fight. Each grunt is listed once and drops out
/// when it leaves the tree.
/// </summary>
public partial class AIDirector : Node
{
    private readonly List<GruntEnemy> _grunts = new();

    public IReadOnlyList<GruntEnemy> RegisteredGrunts => _grunts;

    public void RegisterGrunt(GruntEnemy grunt)
    {
        if (_grunts.Contains(grunt))
            return;

        _grunts.Add(grunt);

        void OnTreeExiting()
        {
            grunt.TreeExiting -= OnTreeExiting;
            _grunts.Remove(grunt);
        }
        grunt.TreeExiting += OnTreeExiting;
    }
}
