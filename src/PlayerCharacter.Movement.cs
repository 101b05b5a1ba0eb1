/*
 * Defines the player character's private move-direction enum and its public movement-state enum.
 */
using Arena2006.Systems.Replay;
using Arena2006.Systems.View;
using Godot;

public partial class PlayerCharacter : CharacterBody3D, IDamageable, IWeaponBearer, ISpectatable, IAnimatable, IReplicatedEntity, IReplayEntity
{
	private enum MoveDirection
	{
		/// <summary>
		/// As the first member, this is zero and the enum's default value.
		/// </summary>
		NONE,
		FORWARD,
		BACKWARD,
		LEFT,
		RIGHT,
	}

	public enum MovementState
	{
		GROUNDED,
		CROUCHING,
		SLIDING,
		AIRBORNE,
	}
}
