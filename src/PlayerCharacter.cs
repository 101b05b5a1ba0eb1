/*
 * Turns controller right-stick input into first-person look, together with the exported tuning
 * values and the player's internal state. _Ready takes the viewport's active camera and hands it,
 * along with this body, to the aim-assist system. Each physics tick after that, the stick vector
 * passes through aim assist. The result turns the body about Y and tilts the camera's pitch. When
 * there is no camera, the input device is not a controller, or gameplay input is blocked, look
 * handling is skipped for that tick.
 */
using Godot;
using System;
using System.Collections.Generic;
using Arena2006.Systems.Replay;
using Arena2006.Systems.View;

public partial class PlayerCharacter : CharacterBody3D, IDamageable, IWeaponBearer, ISpectatable, IAnimatable, IReplicatedEntity, IReplayEntity
{
	[ExportGroup("Combat Audio")]
	[Export] public Godot.AudioStream[] HurtGroanStreams { get; set; } = Array.Empty<Godot.AudioStream>();
	/// <summary>
	/// The Range hint only sets the editor slider's limits and step, here -40 to 6 dB in steps of
	/// 0.1; values assigned from code are not clamped to it.
	/// </summary>
	[Export(PropertyHint.Range, "-40,6,0.1")] public float HurtGroanVolumeDb { get; set; } = -5.0f;
	[Export(PropertyHint.Range, "1,128,1")] public float HurtGroanMaxDistance { get; set; } = 20.0f;
	[Export(PropertyHint.Range, "0.5,2.0,0.01")] public float HurtGroanPitchMin { get; set; } = 0.96f;
	[Export(PropertyHint.Range, "0.5,2.0,0.01")] public float HurtGroanPitchMax { get; set; } = 1.06f;
	/// <summary>
	/// This cooldown is in milliseconds, and the editor steps it in units of 25.
	/// </summary>
	[Export(PropertyHint.Range, "0,2000,25")] public int HurtGroanCooldownMsec { get; set; } = 550;
	[Export] public Godot.AudioStream[] DeathGroanStreams { get; set; } = Array.Empty<Godot.AudioStream>();
	[Export(PropertyHint.Range, "-40,6,0.1")] public float DeathGroanVolumeDb { get; set; } = -1.5f;
	[Export(PropertyHint.Range, "1,128,1")] public float DeathGroanMaxDistance { get; set; } = 28.0f;
	[Export(PropertyHint.Range, "0.5,2.0,0.01")] public float DeathGroanPitchMin { get; set; } = 0.95f;
	[Export(PropertyHint.Range, "0.5,2.0,0.01")] public float DeathGroanPitchMax { get; set; } = 1.05f;
	public Vector3 LastHitDirection { get; set; } = Vector3.Zero;
	private readonly List<float> _pending_damage_directions = new();
	private int _survivalArmorPurchaseCap = 100;

	[Export] public int max_health { get; set; } = 100;
	private float _weaponDamageMultiplier = 1.0f;
	private int _processStartupWarmupFrames = 4;

	/// <summary>
	/// The assist object exists from construction, but Initialize only gets its camera and owner in
	/// _Ready.
	/// </summary>
	private readonly AimAssistSystem _aimAssistSystem = new();
	private Camera3D _camera;
	// Radians per second at full right-stick deflection.
	private const float ControllerLookSpeed = 3.0f;

	[Export] public int movement_state { get; set; } = 3;
	[Export] public float current_capsule_height { get; set; } = 1.8f;
	[Export] public float current_head_height { get; set; } = 1.6f;

	[Export] public float NoclipSpeed { get; set; } = 14f;
	[Export] public float NoclipFastSpeed { get; set; } = 40f;
	[Export] public float NoclipSlowSpeed { get; set; } = 4f;

	private Vector3 _slide_direction = Vector3.Zero;
	private Transform3D _pending_authoritative_spawn = Transform3D.Identity;
	private Vector3 _saved_position_trace_target = Vector3.Zero;
	private readonly Dictionary<int, Vector3> _fresh_tick_positions = new();
	private int _weapon_sight_mode_weapon_type_id = -1;
	private readonly Dictionary<int, bool> _remembered_weapon_alt_sights = new();
	private float _ads_base_fov = 75.0f;
	private float _ads_visual_fov = 75.0f;
	private float _ads_sensitivity_scale = 1.0f;
	private Vector3 _camera_punch_rad = Vector3.Zero;
	private Vector3 _camera_punch_velocity = Vector3.Zero;
	private int _tp_last_direction = 1;
	private Vector3 _tp_velocity_smoothed = Vector3.Zero;
	private Vector3 _tp_prev_position = Vector3.Zero;
	private int _tp_state_latched = 3;
	private int _tp_state_candidate = 3;

	private int _health = 100;
	private int _last_hit_weapon_type = -1;
	private int _jump_launch_probe_start_tick = -1;
	private double _pickup_label_hide_at_sec = -1.0;
	private Vector3 _pending_ragdoll_impulse = Vector3.Zero;

	private readonly List<RagdollBoneState> _ragdoll_bone_states = new();
	private int _seatIndex = -1;
	private static readonly StringName TP_ANIM_IDLE = "Idle";
	private static readonly StringName TP_ANIM_RUN = "Rifle_Run";
	private static readonly StringName TP_ANIM_RUN_LEFT = "Run_Left";
	private static readonly StringName TP_ANIM_RUN_RIGHT = "Run_Right";
	private static readonly StringName TP_ANIM_RUN_BACK = "Run_Backward";
	private static readonly StringName TP_ANIM_CROUCH_IDLE = "Crouch_Idle";
	private static readonly StringName TP_ANIM_CROUCH_WALK = "Crouch_Walking_Forward";
	private static readonly StringName TP_ANIM_CROUCH_LEFT = "Crouch_Walk_Strafe_Left";
	private static readonly StringName TP_ANIM_CROUCH_RIGHT = "Crouch_Walk_Strafe_Right";
	private static readonly StringName TP_ANIM_CROUCH_BACK = "Crouch_Walking_Backwards";
	private static readonly StringName TP_ANIM_JUMP = "Jump_Air";

	// Preloaded resources
	private static readonly Shader _fpv_drone_static_shader = GD.Load<Shader>("res://src/shaders/fpv_drone_static.gdshader");

	public override void _Ready()
	{
		// The camera is read once here. If a different camera becomes current later, this
		// reference keeps pointing at the old one, and if there is none it stays null.
		_camera = GetViewport().GetCamera3D();
		_aimAssistSystem.Initialize(_camera, this);
	}

	public override void _PhysicsProcess(double delta)
	{
		// Mouse look is not handled here. This path runs only while the tracker reports a
		// controller, and it does nothing while the input gate is closed.
		if (_camera == null || !InputDeviceTracker.IsController || GameplayInputGate.IsBlocked)
			return;

		// The look delta is in rotation terms, as the assist's pull works: +X turns left, +Y pitches up.
		Vector2 look = -Input.GetVector("look_left", "look_right", "look_up", "look_down");
		// The aim-held flag goes to the assist along with the raw delta. The value it returns
		// replaces the stick input for both yaw and pitch.
		look = _aimAssistSystem.ProcessLookDelta(look, (float)delta, Input.IsActionPressed("aim"));
		// Yaw turns the whole body. For example, full left deflection (X = 1) at delta 1/60 turns
		// it 3 × 1/60 = 0.05 rad in that tick.
		RotateY(look.X * ControllerLookSpeed * (float)delta);
		Vector3 cameraRotation = _camera.Rotation;
		// Pitch is clamped to ±89° so the view never passes straight up or down. For example, from
		// 88°, full up deflection at 1/60 adds about 2.9°, and the clamp stops it at 89°.
		cameraRotation.X = Mathf.Clamp(cameraRotation.X + look.Y * ControllerLookSpeed * (float)delta, -Mathf.DegToRad(89f), Mathf.DegToRad(89f));
		_camera.Rotation = cameraRotation;
	}

	/// <summary>
	/// Pairs a physical bone with a collision layer value and a collision mask value.
	/// </summary>
	private sealed class RagdollBoneState
	{
		public PhysicalBone3D Bone;
		public uint CollisionLayer;
		public uint CollisionMask;
	}
}
