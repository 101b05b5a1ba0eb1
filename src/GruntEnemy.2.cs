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

	#region Godot exported NodePaths
	/// <inheritdoc/>
	[Export] public NodePath BodyMeshPath { get; set; } = new NodePath("Body/metarig/Skeleton3D/body");
	/// <inheritdoc/>
	[Export] public NodePath AnimationPlayerPath { get; set; } = new NodePath("Body/AnimationPlayer");
	/// <inheritdoc/>
	[Export] public NodePath SkeletonPath { get; set; } = new NodePath("Body/metarig/Skeleton3D");
	#endregion
	/// <summary>
	/// Get or set grunt color.
	/// </summary>
	[Export]
	public Color GruntColor { get; set; } = new Color(0.8f, 0.2f, 0.2f, 1.0f);

	#region Combat tunables
	/// <summary>
	/// Grunt accuracy. 0 = sniper-perfect, higher = more spread. Default ~5 degrees.
	/// </summary>
	[Export] public float AimInaccuracyDeg { get; set; } = 5.0f;

	/// <summary>
	/// Maximum distance from the target at which grunts will attempt to engage.
	/// </summary>
	[Export] public float FireRange { get; set; } = 30.0f;

	/// <summary>
	/// Minimum distance before the grunt bothers switching into ADS.
	/// </summary>
	[Export] public float AdsMinDistance { get; set; } = 12.0f;

	/// <summary>
	/// How long a grunt can rely on the last known line-of-sight result before rechecking.
	/// </summary>
	[Export] public float LosCacheDuration { get; set; } = 0.25f;

	/// <summary>
	/// If the target moves beyond this distance, invalidate the cached LOS early.
	/// </summary>
	[Export] public float LosMovementRefreshDistance { get; set; } = 1.5f;

	/// <summary>
	/// Only retarget the nav agent after the destination moves by this distance.
	/// Prevents constant micro-adjustments when the target wiggles every frame.
	/// </summary>
	[Export] public float NavigationRetargetDistance { get; set; } = 1.0f;
	#endregion

	#region Reaction tunables
	/// <summary>
	/// Minimum delay between the player entering engage range and the grunt starting fire.
	/// </summary>
	[Export] public float ReactionTimeMin { get; set; } = 0.35f;

	/// <summary>
	/// Maximum delay between the player entering engage range and the grunt starting fire.
	/// </summary>
	[Export] public float ReactionTimeMax { get; set; } = 0.75f;

	/// <summary>
	/// Shorter delay used when the grunt briefly loses sight and reacquires.
	/// </summary>
	[Export] public float ReacquireReactionTime { get; set; } = 0.25f;

	/// <summary>
	/// How long a grunt can keep investigating after losing direct sight.
	/// </summary>
	[Export] public float LastKnownMemoryDuration { get; set; } = 4.0f;

	/// <summary>
	/// How far ahead a grunt leads when chasing a player's estimated position.
	/// </summary>
	[Export] public float LastKnownVelocityLeadTime { get; set; } = 0.35f;

	/// <summary>
	/// Tiny pause before returning fire at a last-known position after spotting the player.
	/// </summary>
	[Export] public float LastKnownPrefireDuration { get; set; } = 0.4f;

	/// <summary>
	/// How long the corner-peek awareness remains useful after spotting the player around cover.
	/// </summary>
	[Export] public float CornerCautionMemoryDuration { get; set; } = 2.5f;

	/// <summary>
	/// Distance from the target at which a grunt considers peeking back around recently used cover.
	/// </summary>
	[Export] public float CornerCautionDistance { get; set; } = 8.0f;

	/// <summary>
	/// Distance threshold for slowing down instead of immediately committing into a peek.
	/// </summary>
	[Export] public float CornerSlowDistance { get; set; } = 5.0f;

	/// <summary>
	/// Distance threshold for fully pausing right before peeking back around cover.
	/// </summary>
	[Export] public float CornerPauseDistance { get; set; } = 2.0f;

	/// <summary>
	/// Movement multiplier used while slowing back toward recent corner cover.
	/// </summary>
	[Export] public float CornerSlowSpeedMultiplier { get; set; } = 0.45f;

	/// <summary>
	/// How long the corner-peek state stays armed after a peek begins.
	/// </summary>
	[Export] public float CornerPeekDuration { get; set; } = 0.35f;

	/// <summary>
	/// Grace period between stepping back around cover and being allowed to snap-fire again.
	/// </summary>
	[Export] public float CornerAimSettleTime { get; set; } = 0.25f;

	/// <summary>
	/// Extra inaccuracy applied temporarily after a grunt has been moving.
	/// Uses the AI's actual navigation velocity so it reflects real movement.
	/// </summary>
	[Export] public float MovementAccuracyPenaltyDeg { get; set; } = 4.0f;

	/// <summary>
	/// Extra inaccuracy applied temporarily after a grunt turns sharply.
	/// </summary>
	[Export] public float TurnAccuracyPenaltyDeg { get; set; } = 3.0f;

	/// <summary>
	/// Small settle penalty after abruptly stopping from motion.
	/// </summary>
	[Export] public float StopAccuracyPenaltyDeg { get; set; } = 3.0f;

	/// <summary>
	/// How long fresh recoil from moving, turning, or stopping continues to affect aim.
	/// </summary>
	[Export] public float AccuracySettleTime { get; set; } = 0.45f;

	/// <summary>
	/// Separate settle timer for abrupt stop penalties.
	/// </summary>
	[Export] public float StopAccuracySettleTime { get; set; } = 0.35f;

	/// <summary>
	/// Minimum turning rate before a grunt applies sudden-turn recoil.
	/// </summary>
	[Export] public float TurnAccuracyThresholdDeg { get; set; } = 8.0f;

	/// <summary>
	/// Fraction of sprint speed above which fresh movement recoil is applied.
	/// </summary>
	[Export] public float SprintAccuracySpeedFraction { get; set; } = 0.8f;

	/// <summary>
	/// Toggle grunt weapon fire. Movement remains available.
	/// </summary>
	[Export] public bool UseWeapons { get; set; } = true;
	#endregion

	#region Nodes and state

	// Weapon state
	private PlayerInputState _aiInputState = new PlayerInputState();
	/// <summary>
	/// Starts as its own fresh instance rather than the same object as _aiInputState, so a change
	/// made to _aiInputState at this point does not show up here.
	/// </summary>
	private PlayerInputState _lastAppliedAiInputState = new PlayerInputState();
	/// <summary>
	/// Each grunt creates its own hold IK helper, so no IK state is shared between grunts. The
	/// readonly modifier only fixes which helper this field refers to; the helper's own state can
	/// still change.
	/// </summary>
	private readonly WeaponHoldIk _holdIk = new WeaponHoldIk();

	// IK state
	private readonly SpineLookIk _spineLookIk = new SpineLookIk();
	/// <summary>
	/// Created per grunt, like the other IK helpers, so grounding state from one grunt never
	/// carries over to another.
	/// </summary>
	private readonly FootGroundingIk _footGroundingIk = new FootGroundingIk();
	/// <summary>
	/// Created per grunt along with the IK helpers, so no animation controller state is shared
	/// between grunts. Being readonly, it always refers to the same controller for this grunt's
	/// lifetime.
	/// </summary>
	private readonly PlayerAnimationController _animationController = new PlayerAnimationController();

	// Line-of-sight memory so the grunt doesn't flicker in and out of combat.
	private double _lastCornerPeekPlayerTimestamp = -1.0;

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
	/// Godot builds C# node scripts through a parameterless constructor, so this one has to stay.
	/// Field initializers run before its body, so every default above, such as FireRange at 30 and
	/// AimInaccuracyDeg at 5 degrees, is already set when it runs. Values saved on the scene or in
	/// the inspector are applied after construction and replace those defaults, so a value set here
	/// can still be overwritten.
	/// </summary>
	public GruntEnemy()
	{
	}
}
