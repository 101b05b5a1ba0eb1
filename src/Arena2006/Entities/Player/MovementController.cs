using Arena2006.Entities.Enemy.Behaviors;
using Godot;

namespace Arena2006.Entities.Player;

/// <summary>
/// Holds the latest input handed to a character and the character it moves.
/// </summary>
public class MovementController
{
    private AIInputState _input;
    private Node3D _owner;

    public void Set(AIInputState input, Node3D owner)
    {
        _input = input;
        _owner = owner;
    }

    public AIInputState RawInput() => _input;

    public AIInputState StateProxy() => _input;

    /// <summary>The owner's basis, or Identity before any input was set.</summary>
    public Basis GetCharacterBasis() => _owner?.Basis ?? Basis.Identity;
}
