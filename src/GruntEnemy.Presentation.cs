/*
 * Holds per-grunt presentation state for a weapon-carrying enemy: one instance each of the
 * weapon-hold, spine-look and foot-grounding IK helpers, plus an animation controller. It also
 * declares a static table that maps seven voice events to four resource paths apiece, shared by
 * every grunt. Because the table is static and readonly, all grunts share one dictionary, and the
 * paths are plain strings with no load step in this code.
 */
using Godot;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Basic Grunt enemy used to fill the arena with targets, now with weapons.
/// </summary>
public partial class GruntEnemy : BaseEnemy, IAnimatable, IWeaponBearer, IDamageable, IProjectileOriginProvider
{
	/// <summary>
	/// Toggles global grunt debug visualizations (firing sphere cone, etc.).
	/// Safe to flip at runtime to hide/show all grunt helper spheres.
	/// </summary>
	public static bool ShowDebugSpheres = false;

	#region Nodes and state

	/// <summary>
	/// Created by a field initializer and never reassigned, so each grunt owns its own weapon-hold
	/// IK instance; readonly fixes the reference but not the object's internal state.
	/// </summary>
	private readonly WeaponHoldIk _holdIk = new WeaponHoldIk();

	// IK state
	private readonly SpineLookIk _spineLookIk = new SpineLookIk();
	/// <summary>
	/// Foot-grounding IK is kept apart from the spine-look and hold IK, giving each grunt three
	/// independent IK objects.
	/// </summary>
	private readonly FootGroundingIk _footGroundingIk = new FootGroundingIk();
	/// <summary>
	/// The enemy reuses the PlayerAnimationController type as it stands; like the IK fields, one
	/// controller exists per grunt for its whole lifetime.
	/// </summary>
	private readonly PlayerAnimationController _animationController = new PlayerAnimationController();

	#endregion

	// Voice clip paths per voice event
	private static readonly Dictionary<EnemyVoiceEvent, string[]> GruntVoiceClipPaths = new Dictionary<EnemyVoiceEvent, string[]>
	{
		{
			EnemyVoiceEvent.Contact, new[]
			{
				"res://src/entities/enemy/grunt_voices/processed/grunt_contact_01.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_contact_02.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_contact_03.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_contact_04.ogg",
			}
		},
		{
			EnemyVoiceEvent.FirstShot, new[]
			{
				"res://src/entities/enemy/grunt_voices/processed/grunt_first_shot_01.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_first_shot_02.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_first_shot_03.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_first_shot_04.ogg",
			}
		},
		{
			EnemyVoiceEvent.LostSight, new[]
			{
				"res://src/entities/enemy/grunt_voices/processed/grunt_lost_sight_01.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_lost_sight_02.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_lost_sight_03.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_lost_sight_04.ogg",
			}
		},
		{
			EnemyVoiceEvent.Reload, new[]
			{
				"res://src/entities/enemy/grunt_voices/processed/grunt_reload_01.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_reload_02.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_reload_03.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_reload_04.ogg",
			}
		},
		{
			EnemyVoiceEvent.Hurt, new[]
			{
				"res://src/entities/enemy/grunt_voices/processed/grunt_hurt_01.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_hurt_02.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_hurt_03.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_hurt_04.ogg",
			}
		},
		{
			EnemyVoiceEvent.Death, new[]
			{
				"res://src/entities/enemy/grunt_voices/processed/grunt_death_01.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_death_02.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_death_03.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_death_04.ogg",
			}
		},
		{
			EnemyVoiceEvent.Idle, new[]
			{
				"res://src/entities/enemy/grunt_voices/processed/grunt_idle_01.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_idle_02.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_idle_03.ogg",
				"res://src/entities/enemy/grunt_voices/processed/grunt_idle_04.ogg",
			}
		},
	};

	/// <summary>
	/// Field initializers run before this body, so every IK helper and the controller already exist
	/// when it returns. Godot needs a parameterless constructor to create C# nodes from scenes.
	/// </summary>
	public GruntEnemy()
	{
	}
}
