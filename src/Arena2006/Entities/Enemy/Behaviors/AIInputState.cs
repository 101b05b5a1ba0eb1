using Godot;

namespace Arena2006.Entities.Enemy.Behaviors;

/// <summary>
/// One tick of input the AI feeds into an enemy's movement, shaped like a player's input.
/// </summary>
public partial class AIInputState : RefCounted
{
    public bool FireHeld;
    public bool FirePressed;
    public bool ReloadPressed;
    public bool Jump;
    public bool ADS;
    public bool Sprint;
    public bool Slide;
    public bool Interact;
    public bool MeleeAttack;
    public bool WeaponNext;
    public bool WeaponPrev;
    public bool Weapon1;
    public bool Weapon2;
    public bool Weapon3;
    public float CameraSensitivity;
    public Vector2 MoveInput;
    public Vector2 LookDelta;
    /// <summary>A CharacterPhase value as int.</summary>
    public int Phase;
    public float VerticalVelocity;
}
