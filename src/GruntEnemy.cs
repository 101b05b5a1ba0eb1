using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Arena2006.Core;
using Arena2006.Combat;
using Arena2006.Entities.Enemy.Behaviors;
using Arena2006.Entities.Enemy.Weapons;
using Arena2006.Entities.Player;
using Arena2006.Entities.Weapons;
using Arena2006.Entities.Weapons.ViewModels;
using Arena2006.Networking;
using Godot;
using Godot.Collections;
using RangedWeapon = Arena2006.Entities.Weapons.RangedWeapon;

[GlobalClass]
public partial class GruntEnemy : BaseEnemy, IAnimatable, IWeaponBearer, IDamageable, IProjectileOriginProvider
{
	// ── Inspector: appearance ───────────────────────────────────────────────
	[Export] public NodePath? BodyMeshPath = new("Model/CharacterMesh0");
	[Export] public NodePath? AnimationPlayerPath = new("Model/GruntModel/AnimationPlayer");
	[Export] public NodePath? SkeletonPath = new("Model/GruntModel/Rig/Skeleton3D");

	[ExportGroup("Color")]
	[Export] public Color GruntColor = new(0.25f, 0.3f, 0.68f);

	// ── Inspector: squad ────────────────────────────────────────────────────
	[Export] public string SquadId = "";

	// ── Inspector: aim & weapon tuning ──────────────────────────────────────
	[ExportGroup("Aim & Weapon")]
	[Export(PropertyHint.Range, "0,20,0.1")] public float AimInaccuracyDeg = 2.0f;
	[Export] public float FireRange = 50f;
	[Export] public float AdsMinDistance = 7f;

	[ExportGroup("Human Perception")]
	[Export] public float LosCacheDuration = 0.05f;
	[Export] public float LosMovementRefreshDistance = 0.75f;
	[Export] public float NavigationRetargetDistance = 0.75f;
	[Export] public float ReactionTimeMin = 0.25f;
	[Export] public float ReactionTimeMax = 0.50f;
	[Export] public float ReacquireReactionTime = 0.75f;
	[Export] public float LastKnownMemoryDuration = 2.25f;
	[Export] public float LastKnownVelocityLeadTime = 0.20f;
	[Export] public float LastKnownPrefireDuration = 0.15f;
	[Export] public float CornerCautionMemoryDuration = 1.25f;
	[Export] public float CornerCautionDistance = 3.0f;
	[Export] public float CornerSlowDistance = 2.0f;
	[Export] public float CornerPauseDistance = 1.15f;
	[Export(PropertyHint.Range, "0,1,0.01")] public float CornerSlowSpeedMultiplier = 0.45f;
	[Export] public float CornerPeekDuration = 0.55f;
	[Export] public float CornerAimSettleTime = 0.25f;
	[Export] public float MovementAccuracyPenaltyDeg = 1.5f;
	[Export] public float TurnAccuracyPenaltyDeg = 6.0f;
	[Export] public float StopAccuracyPenaltyDeg = 3.0f;
	[Export] public float AccuracySettleTime = 0.30f;
	[Export] public float StopAccuracySettleTime = 0.20f;
	[Export] public float TurnAccuracyThresholdDeg = 45.0f;
	[Export(PropertyHint.Range, "0,1,0.01")] public float SprintAccuracySpeedFraction = 0.90f;

	// ── Inspector: enemy role (assigned by level_generator per slot) ────────
	[Export] public bool UseWeapons = true;

	[Export] public string CurrentState = "";

	// ── Enemy role (set via SetRole() before AddChild; drives which weapon is equipped) ──
	private EnemyRole _role = EnemyRole.Normal;

	public EnemyRole Role => _role;

	/// <summary>
	/// Assigns this grunt's equipment role. Must be called before AddChild so the
	/// weapon is injected during _Ready. Defaults to Normal (standard loadout).
	/// Chaser is the special chain-gun role; Normal is the normal grunt loadout.
	/// </summary>
	public void SetRole(EnemyRole role)
	{
		_role = role;
	}

	// ── Animation sync ──────────────────────────────────────────────────────
	public float aim_pitch = 0f;
	private Quaternion _spineStep0 = Quaternion.Identity;
	private Quaternion _spineStep1 = Quaternion.Identity;
	private Quaternion _spineStep2 = Quaternion.Identity;
	private Quaternion _spineStep3 = Quaternion.Identity;
	private Quaternion _spineStep4 = Quaternion.Identity;
	private Quaternion _spineStep5 = Quaternion.Identity;

	// ── Enemy-specific Runtime nodes ────────────────────────────────────────
	private MeshInstance3D? _mesh;
	private MeshInstance3D? _bodyMesh;
	private StandardMaterial3D? _bodyMaterial;
	private WeaponInventory? _weaponInventory;
	private RangedWeaponController? _weaponController;
	private AudioStreamPlayer3D? _voice;
	private Skeleton3D? _skeleton;
	private PhysicalBoneSimulator3D? _physicalBoneSimulator;
	private AIInputState? _aiInputState;
	private AIInputState? _lastAppliedAiInputState;
	private int _aiFireSequence;
	private Node3D? _weaponAttachment;
	private Node3D? _attachedWeaponModel;
	private WeaponView? _weaponView;
	private bool _wasReloading;

	// ── Death/Revive state ──────────────────────────────────────────────────
	private bool _ragdollActive;

	// AI Director coordinator reference (sibling node on GeometryContainer).
	private AIDirector? _aiDirector;

	// Cached LoS state, refreshed at most once per tick.
	private double _losLostTimer;
	private Vector3 _currentAimDirection;
	private bool _hasAppliedAiInput;
	private bool _hasLosCache;
	private bool _cachedLosResult;
	private float _losCacheTimer;
	private Node? _losCacheTarget;
	private Vector3 _losCacheSelfPosition;
	private Vector3 _losCacheTargetPosition;
	private bool _wasWithinEngageRange;
	private bool _hasSpokenFirstShotThisTarget;
	private bool _hasLosOnCurrentTarget;
	private bool _hasEverSeenCurrentTarget;
	private float _reactionTimeRemaining;
	private float _aiElapsedTime;
	private bool _hasLastKnownPlayerInfo;
	private Vector3 _lastKnownPlayerPosition = Vector3.Zero;
	private Vector3 _lastKnownPlayerVelocity = Vector3.Zero;
	private float _lastKnownPlayerTimestamp;
	private float _lastKnownPlayerConfidence;
	private float _lastKnownPrefireTimer;
	private float _cornerPeekTimer;
	private float _cornerAimSettleTimer;
	private float _lastCornerPeekPlayerTimestamp = -999f;
	private float _movementAccuracyTimer;
	private float _turnAccuracyTimer;
	private float _stopAccuracyTimer;
	private Vector3 _lastAimDirectionForAccuracy = Vector3.Zero;

	private MeshInstance3D[] _debugSpherePair = System.Array.Empty<MeshInstance3D>();
	private bool _editorGoingToB = true;
	private bool _defaultUseWeapons = true;
	// Bark key -> time (s) before which that bark stays silent.
	private readonly System.Collections.Generic.Dictionary<string, float> _voiceCooldownUntil = new();

	public override void _Ready()
	{
		ValidateNodes();
		_weaponInventory = GetNodeOrNull<WeaponInventory>(nameof(WeaponInventory));
		_weaponController = GetNodeOrNull<RangedWeaponController>(nameof(RangedWeaponController));
		_weaponView = GetNodeOrNull<WeaponView>(nameof(WeaponView));
		_movementController = new MovementController();
		InitializeBodyMaterial();
		SetGruntColor();
		InitializeVoiceComponent();
		CapturePacifyDefaults();
		SpawnEnabledChanged += OnSpawnEnabledChanged;
		DamageApplied += OnDamageApplied;
		Died += OnDeath;
		Revived += Revive;

		// Viewmodel subtree visibility fights owning-client bypass / player presentation logic.
		if (gruntPresentationSuppressed)
		{
			if (_weaponView != null)
				_weaponView.Visible = false;
			else
				HideWeaponViewModels();
		}
	}

	public override void _ExitTree()
	{
		// AI Director coordinator registrations clean themselves up — no-op here.
	}

	private bool ValidateNodes()
	{
	var success = true;
	// Skeleton lookup is not counted in success, so a missing skeleton never fails validation.
	success &= ValidateNode<MeshInstance3D>(ref _mesh, MeshPath, "MeshPath");
		success &= ValidateNode<MeshInstance3D>(ref _bodyMesh, BodyMeshPath, "BodyMeshPath");
		success &= ValidateNode<AnimationPlayer>(ref _animationPlayer, AnimationPlayerPath, "AnimationPlayerPath");
		if (!SkeletonPath.IsEmpty)
			ValidateNode<Skeleton3D>(ref _skeleton, SkeletonPath, "SkeletonPath");

		return success;
	}

	/// <summary>
	/// Creates the 3D voice player from inspector exports and resets the voice state
	/// for this grunt instance.
	/// </summary>
	private void InitializeVoiceComponent()
	{
		// MaxPolyphony 1 means a new bark cuts off any voice line still playing on this player.
		_voice = new AudioStreamPlayer3D
		{
			Stream = new AudioStreamGenerator(),
			VolumeDb = voiceVolumeDb,
			UnitSize = voiceUnitSize,
			MaxDistance = voiceMaxDistance,
			MaxPolyphony = 1,
			Name = "Voice"
		};
		AddChild(_voice);

		ResetTargetEngagementState();

		ResetVoiceState(TimeSinceSpawn());
	}

	private void ResetVoiceState(float now)
	{
		if (!voiceEnabled)
			return;
		_voiceCooldownUntil.Clear();
	}

	private void ResetTargetEngagementState()
	{
		_hasSpokenFirstShotThisTarget = false;
		_hasLosOnCurrentTarget = false;
		_hasEverSeenCurrentTarget = false;
	}

	private void TickIdleVoice(float now)
	{
		
	}

	private void OnTargetAcquired(Node target)
	{
		// Each acquisition flips the toggle, so aim_pitch alternates between 1.2 and 0.2 times the
		// move length. A full forward input (0,1) gives 1.2, then 0.2 on the next acquisition.
		_editorGoingToB = !_editorGoingToB;
		var state = _movementController?.RawInput();
		if (state != null)
		{
			aim_pitch = (_editorGoingToB ? 1.2f : 0.2f) * state.MoveInput.Length();
		}
	}

	private void OnDamageApplied(float amount, IDamageable target, Node source, Arena2006.Networking.ENUM_DAMAGE_TYPE damageType)
	{
		if (weaponsEnabled)
            _ = PlayHurtVoiceDeferred();
	}

    private async Task PlayHurtVoiceDeferred()
    {
		// Plays after the damage call has returned, on the frame loop.
		await Task.Yield();
		var paths = GruntVoiceClipPaths[EnemyVoiceEvent.Hurt];
		_voice!.Stream = GD.Load<AudioStream>(paths[GD.Randi() % paths.Length]);
		_voice.Play();
    }

    private void TryPlayFirstShotVoice()
    {
    	if (!weaponsEnabled)
    		return;
    }

	private bool TryPlayVoice(
		string barkKey,
		float cooldownSec,
		Godot.Collections.Array<AudioStreamMP3> options,
		float spokenSensitivity,
		float replaySensitivity)
    {
		var now = Time.GetTicksMsec() / 1000f;
		if (options.Count == 0 || (_voiceCooldownUntil.TryGetValue(barkKey, out var until) && now < until))
			return false;

		_voiceCooldownUntil[barkKey] = now + cooldownSec;
		_voice!.Stream = options[(int)(GD.Randi() % options.Count)];
		_voice.Play();
		return true;
    }

    private void CapturePacifyDefaults()
    {
		// The default must be captured before any pacify call, or the restore brings back the
		// pacified value.
		if (_weaponController != null)
			_defaultUseWeapons = _weaponController.UseWeapons;
    }

    private void OnApplyPacifyState()
    {
		if (_weaponController != null)
		{
			// Fire is released before weapons are disabled so a held trigger is not left pressed
			// while pacified.
			_weaponController.ReleaseFire();
			_weaponController.UseWeapons = false;
		}
	}

    private void OnRestorePacifyDefaults()
    {
		if (_weaponController != null)
			_weaponController.UseWeapons = _defaultUseWeapons;
    }

    // ── Physics ─────────────────────────────────────────────────────────────
    
    public void RegisterDebugSphere(GeometryDebugSphere sphere)
    {
    	// The array grows by one on each registration with no duplicate check, so registering the
    	// same sphere twice lists it twice.
    	var replacement = new MeshInstance3D[_debugSpherePair.Length + 1];
    	for (int i = 0; i < _debugSpherePair.Length; i++)
    		replacement[i] = _debugSpherePair[i];

    	replacement[^1] = sphere;
    	_debugSpherePair = replacement;
    	// A new sphere takes the current toggle state. EditorPhysicsProcess then keeps all of them
    	// in step.
    	sphere.Visible = _editorGoingToB;
    }

    public override void _PhysicsProcess(double delta)
    {
    	// The editor only syncs debug sphere visibility. Skeleton and animation driving never run
    	// in the editor.
    	if (Engine.IsEditorHint())
    	{
    		EditorPhysicsProcess();
    		return;
    	}

		// Pitch is read as degrees (DegToRad inside). The six steps are kept between ticks, so
		// the pose eases toward aim_pitch over frames.
		DriveSpineLook(aim_pitch, ref _spineStep0, ref _spineStep1, ref _spineStep2, ref _spineStep3, ref _spineStep4, ref _spineStep5);

		var input = _movementController?.StateProxy();

		var moveInput = input?.MoveInput ?? Vector2.Zero;
		var anim = "";
		// Only the Grounded phase counts as limited. A null input also yields false, which selects
		// the faster speed.
		var limited = input?.Phase == (int)CharacterPhase.Grounded;

		// Grounded input plays at 3, otherwise 6. The jog branch scales this to 2.4 or 4.8.
		float speed = limited ? 3 : 6;
		bool notStrafe = Mathf.Abs(moveInput.Y) > Mathf.Abs(moveInput.X);

		// Forward sprints only while it outweighs sideways input; sideways input strafes and no
		// input leaves the clip empty.
		if (Mathf.Abs(moveInput.Y - 1) < 0.1f && notStrafe)
		{
			anim = "sprint";
		}
		else if (Mathf.Abs(moveInput.Y + 1) < 0.1f)
		{
			anim = "jog";
			speed *= 0.8f;
		}
		else if (Mathf.Abs(moveInput.X -1) < 0.1f)
		{
			anim = "strafe";
		}
		else if (Mathf.Abs(moveInput.X + 1) < 0.1f)
		{
			anim = "strafe_left";
		}
		
		if (_animationPlayer!.CurrentAnimation != anim)
		{
			_animationPlayer.CurrentAnimation = anim;
			// SpeedScale is only nudged when the clip changes, not every tick. At 60 Hz the weight
			// is 9 * 1/60 = 0.15, so one change moves 15% of the way toward speed.
			_animationPlayer.SpeedScale = Mathf.Lerp(_animationPlayer?.SpeedScale ?? 1, speed, 9 * ((float)delta));
		}
    }

	/// <summary>
	/// Reapplies the current aim pitch as spine VA deltas. Used by server sync
	/// (which can't engage the AnimationTree) to keep the model in its tilted pose
	/// between aim changes — RPC traffic stops, but the spine stays where it is.
	/// Always overwrites each bone (not gated on the params cache) so the held
	/// pose cleanly supersedes any leftover AnimationMixer track evaluation that
	/// might have queued up between frames.
	/// </summary>
	private void DriveSpineLook(
		float pitch,
		ref Quaternion spineStep0, ref Quaternion spineStep1, ref Quaternion spineStep2,
		ref Quaternion spineStep3, ref Quaternion spineStep4, ref Quaternion spineStep5)
	{
		if (_skeleton == null) return;

		// The order s0..s5 pairs with a0..a5 and spineStep0..5 below. Legs and a foot are driven
		// alongside the spine, so reordering any one list mis-assigns rotations.
		int s0 = _skeleton.FindBone("mixamorig_Spine");
		int s1 = _skeleton.FindBone("mixamorig_Spine1");
		int s2 = _skeleton.FindBone("mixamorig_Spine2");
		int s3 = _skeleton.FindBone("mixamorig_Leg_Left");
		int s4 = _skeleton.FindBone("mixamorig_Leg_Right");
		int s5 = _skeleton.FindBone("mixamorig_Foot_Left");

		// Include end Z-rot tilt to counteract build animation detail.
		Vector3 a0 = new(pitch * 0.75f, 0f, 0f);
		Vector3 a1 = new(pitch * 0.15f, 0f, 0f);
		Vector3 a2 = new(pitch * 0.15f, 0f, 0f);
		// Bones 3 and 4 roll about Z only, at a fifth of pitch. Pitch 10 gives a 2 degree target.
		Vector3 a3 = new(0f, 0f, pitch * 0.2f);
		Vector3 a4 = new(0f, 0f, pitch * 0.2f);
		Vector3 a5 = new(0f, pitch * 0.1f, pitch * 0.1f);

		// Each spineStep keeps last tick's pose, so this Slerp at 0.2 moves a fifth of the way to
		// the target every tick. For example, pitch 10 gives a0.X = 7.5, so the first tick tilts
		// 1.5 degrees about Right.
		spineStep0 = spineStep0.Slerp(Quaternion.Identity.Inverse()
			* new Quaternion(Vector3.Right, Mathf.DegToRad(-a0.X))
			* new Quaternion(Vector3.Up, Mathf.DegToRad(-a0.Y))
			* new Quaternion(Vector3.Back, Mathf.DegToRad(-a0.Z)), 0.2f);
		spineStep1 = spineStep1.Slerp(Quaternion.Identity.Inverse()
			* new Quaternion(Vector3.Right, Mathf.DegToRad(-a1.X))
			* new Quaternion(Vector3.Up, Mathf.DegToRad(-a1.Y))
			* new Quaternion(Vector3.Back, Mathf.DegToRad(-a1.Z)), 0.2f);
		spineStep2 = spineStep2.Slerp(Quaternion.Identity.Inverse()
			* new Quaternion(Vector3.Right, Mathf.DegToRad(-a2.X))
			* new Quaternion(Vector3.Up, Mathf.DegToRad(-a2.Y))
			* new Quaternion(Vector3.Back, Mathf.DegToRad(-a2.Z)), 0.2f);
		spineStep3 = spineStep3.Slerp(Quaternion.Identity.Inverse()
			* new Quaternion(Vector3.Right, Mathf.DegToRad(-a3.X))
			* new Quaternion(Vector3.Up, Mathf.DegToRad(-a3.Y))
			* new Quaternion(Vector3.Back, Mathf.DegToRad(-a3.Z)), 0.2f);
		spineStep4 = spineStep4.Slerp(Quaternion.Identity.Inverse()
			* new Quaternion(Vector3.Right, Mathf.DegToRad(-a4.X))
			* new Quaternion(Vector3.Up, Mathf.DegToRad(-a4.Y))
			* new Quaternion(Vector3.Back, Mathf.DegToRad(-a4.Z)), 0.2f);
		spineStep5 = spineStep5.Slerp(Quaternion.Identity.Inverse()
			* new Quaternion(Vector3.Right, Mathf.DegToRad(-a5.X))
			* new Quaternion(Vector3.Up, Mathf.DegToRad(-a5.Y))
			* new Quaternion(Vector3.Back, Mathf.DegToRad(-a5.Z)), 0.2f);

		_skeleton.SetBonePoseRotation(s0, spineStep0);
		_skeleton.SetBonePoseRotation(s1, spineStep1);
		_skeleton.SetBonePoseRotation(s2, spineStep2);
		_skeleton.SetBonePoseRotation(s3, spineStep3);
		_skeleton.SetBonePoseRotation(s4, spineStep4);
		_skeleton.SetBonePoseRotation(s5, spineStep5);
	}

	private bool ShouldSkipStateSyncTick()
	{
		// Local player on this instance: process every tick so deflection/input lags less.
		if (hasInputAuthority())
			return false;
		return false;
	}

	private void ProcessAI(double delta)
	{
	}

		private void OnFreshTick()
			{
				UpdateSightReaction((float)_passedStateSyncDelta);
				UpdateLastKnownPlayerInfo();
				RefreshLastKnownPlayerConfidence();
				TickCornerCaution((float)_passedStateSyncDelta);
				TickAccuracySettle((float)_passedStateSyncDelta);
			}

    /// <summary>
    /// Authority-only with CallLocal=false: only the authority peer may send this, and a remote
    /// call does not run on the sender.
    /// </summary>
    [Rpc(MultiplayerApi.RpcMode.Authority, CallLocal = false)]
    private void RpcGruntDied()
    {
    	// Peer id 1 is the Godot multiplayer server, so isGS marks the game-server instance in the
    	// log.
    	ArenaLog.Write($"[Grunt.RpcDied] {Name} isGS={Multiplayer.GetUniqueId() == 1} isLocal={hasStateAuthority()} sender={Multiplayer.GetRemoteSenderId()} health={Health:F1}");
		gruntHasDied = true;
    }

    /// <summary>
    /// Called on clients when the game server pushes a revive after respawn.
    /// </summary>
    [Rpc(MultiplayerApi.RpcMode.Authority, CallLocal = false)]
    private void RpcGruntRevived(Godot.Vector3 pos, float yaw, float health)
    {
    	ArenaLog.Write($"[Grunt.RpcRevived] {Name} AT DAMN {Name} isGS={Multiplayer.GetUniqueId()==1} isLocal={hasStateAuthority()} sender={Multiplayer.GetRemoteSenderId()} health={health:F1} visible={willRenderClient()}");
		gruntHasDied = false;
    }

    /// <summary>
    /// Resets weapon and per-grunt AI state. Called on respawn before physics
    /// is re-enabled. Safe to call while ragdolled.
    /// </summary>
    private void ResetRuntimeState()
    {
    	ArenaLog.Write($"[Grunt.ResetRuntimeState] {Name} isGS={Multiplayer.GetUniqueId() == 1} isLocal={hasStateAuthority()} ragdoll={_ragdollActive} ragdollNow={_ragdollActive} willRender={willRenderClient()}");
    	// This is a zero-length tween delayed 0.6 s, so the grunt becomes visible 0.6 s after
    	// reset, not immediately.
    	var tween = CreateTween();
    	tween.TweenProperty(this, "visible", true, 0).SetDelay(0.6f);
    	ApplyClientPresentationMode();

		// Reset weapon state regardless of ragdoll so a mid-burst death doesn't
		// leave the grunt mid-magazine.
    	_weaponInventory?.ResetForNewRound();

		_lastAppliedAiInputState = null;

		_lastKnownPrefireTimer = 0f;
		_cornerPeekTimer = 0f;
		_cornerAimSettleTimer = 0f;
		// -999 matches the field initializer and keeps the last peek timestamp far in the past
		// after respawn.
		_lastCornerPeekPlayerTimestamp = -999f;
		_movementAccuracyTimer = 0f;
		_turnAccuracyTimer = 0f;
		_stopAccuracyTimer = 0f;
		_lastAimDirectionForAccuracy = Vector3.Zero;
	}

    public void RpcGruntVoiceBark(int playerIndex)
    {
    	// The bark is placed at the active camera, so it plays at the listener's position. _voice
    	// must already exist, or the ! throws.
    	var camera_pos = GetViewport()?.GetCamera3D()?.GlobalPosition;

		if (camera_pos != null)
			_voice!.GlobalPosition = camera_pos.Value;

		// Player indices up to 2 use the first name set with a 3 s cooldown, and higher indices
		// use the second with 4 s.
		if (playerIndex <= 2)
			_ = TryPlayVoice("Name1Sound1", 3, heyNames1, 1, 4);
		else
			_ = TryPlayVoice("Name2Sound1", 4, heyNames2, 2, 4);
    }

    // ── Editor-only ──────────────────────────────────────────────────────────
    private void EditorPhysicsProcess()
    {
    	foreach (var s in _debugSpherePair)
    		s.Visible = _editorGoingToB;
    }

    // ── Has LOS ──────────────────────────────────────────────────────────────

    /// <summary>
    /// Drops the LOS cache so the next evaluation re-checks line of sight instead
    /// of using a stale "no LOS" / "has LOS" left over from the previous frame.
    /// </summary>
	private void InvalidateLineOfSightCache()
	{
		_hasLosCache = false;
		_cachedLosResult = false;
		_losCacheTimer = 0.0f;
	}

	private void TickSightReaction(float delta)
	{
	}

	private void UpdateSightReaction(float delta)
	{
	}

	private void RollSightReactionTime(float minimum, float maximum)
	{
	}

	private bool IsSightReactionComplete()
	{
		return false;
	}

	private void ResetLastKnownPlayerInfo()
	{
	}

	private void UpdateLastKnownPlayerInfo()
	{
	}

	private void RefreshLastKnownPlayerConfidence()
	{
	}

	private bool HasUsableLastKnownPlayerInfo()
	{
		return false;
	}

	private Vector3 ResolveChaseTargetPosition()
	{
		return Mathf.Inf * Vector3.One;
	}

	private void AimAtPosition(Vector3 targetPos)
	{
	}

	private void TickCornerCaution(float delta)
	{
	}

	private bool IsCornerAimSettled()
	{
		return false;
	}

	private bool IsCornerPeekActive()
	{
		return false;
	}

	private float ApplyCornerApproachBehavior(Vector3 targetPos, Vector3 moveVector, float minDistance, float maxDistance)
	{
		return minDistance;
	}

	private void StartCornerPeek()
	{
	}

	private void UpdateCornerPeekWeaponReady(bool aimReady, bool hasLineOfSight)
	{
	}

	private void TickAccuracySettle(float delta)
	{
	}

	private void MarkMovementAccuracyPenalty()
	{
	}

	private void MarkStopAccuracyPenalty()
	{
	}

	private void TrackAimTurnForAccuracy(Vector3 aimDirection)
	{
	}

	private float GetCurrentAimInaccuracyDeg()
	{
		return 0.0f;
	}

	private float TimerFraction(float remaining, float duration)
	{
		return 0.0f;
	}

	private float GetPlanarSpeed()
	{
		return 0f;
	}

	private bool ShouldRefreshLineOfSight()
	{
		return false;
	}

	private bool HasEnteredEngageRange(bool hasLosForEngage, float distanceToPlayer)
	{
		return false;
	}

	private bool ShouldUpdateNavigationTarget(Vector3 targetPosition)
	{
		return false;
	}

	/// <summary>
	/// Hands the latest AI input to the movement controller.
	/// </summary>
	private void ApplyAIInput(AIInputState input)
	{
		_movementController?.Set(input, this);
	}

	private static bool AreInputStatesEqual(AIInputState first, AIInputState second)
	{
		// Floats CameraSensitivity and VerticalVelocity compare exactly, while the two vectors use
		// IsEqualApprox. Tiny float drift in those two fields counts as a change.
		return first.FireHeld == second.FireHeld
			&& first.FirePressed == second.FirePressed
			&& first.ReloadPressed == second.ReloadPressed
			&& first.Jump == second.Jump
			&& first.ADS == second.ADS
			&& first.Sprint == second.Sprint
			&& first.Slide == second.Slide
			&& first.Interact == second.Interact
			&& first.MeleeAttack == second.MeleeAttack
			&& first.WeaponNext == second.WeaponNext
			&& first.WeaponPrev == second.WeaponPrev
			&& first.Weapon1 == second.Weapon1
			&& first.Weapon2 == second.Weapon2
			&& first.Weapon3 == second.Weapon3
			&& first.CameraSensitivity == second.CameraSensitivity
			&& first.MoveInput.IsEqualApprox(second.MoveInput)
			&& first.LookDelta.IsEqualApprox(second.LookDelta)
			&& first.Phase == second.Phase
			&& first.VerticalVelocity == second.VerticalVelocity;
	}

	private static bool AreAnglesEqual(float first, float second)
	{
		// Wrapping into [-π, π) makes angles on either side of the seam compare by their short
		// distance. 359° against 1° counts as 2° apart, with a tolerance of 0.0001 rad.
		var delta = Mathf.Wrap(first - second, -Mathf.Pi, Mathf.Pi);
		return Mathf.Abs(delta) <= 0.0001f;
	}

	private void ProcessChasing(double delta)
	{
	}

	private void NavigateTowardsTarget(double delta, Vector3 targetPos, bool continueOutsideOfEngageRange, bool preserveAdsOutsideRange)
	{
	}

	private void ProcessAttacking(double delta)
	{
	}

	private void HandleLostLineOfSightWhileAttacking()
	{
	}

	private void OnGruntWeaponFired(
		string _weaponId,
		float _heatLevel,
		float _spreadJitterDeg,
		float _recoilScale)
	{
	}

	[Rpc(MultiplayerApi.RpcMode.Authority, CallLocal = false)]
	private void RpcGruntFireEvent(float heat, float spread, float recoil)
	{
    }

	private void RpcGruntReloadStarted()
	{
	}

    private void OnEquippedWeaponChanged()
    {

    }

	[Rpc(MultiplayerApi.RpcMode.Authority, CallLocal = false)]
	private void RpcGruntEquippedWeapon(string weaponId)
	{
	}

	/// <summary>
	/// Instantiates the weapon's model PackedScene and parents it into the dedicated
	/// weapon attachment slot. Clears any existing attached model first so swaps don't
	/// leave duplicate meshes floating around.
	/// </summary>
	private void AttachWeaponModel(WeaponDefinition definition)
	{
		// Without an attachment slot nothing changes, and any previous model stays attached.
		if (_weaponAttachment == null)
			return;

		// The old model is freed before the ModelScene check, so a definition without a model
		// leaves the slot empty. QueueFree removes it at frame end.
		if (_attachedWeaponModel != null)
		{
			_attachedWeaponModel.QueueFree();
			_attachedWeaponModel = null;
		}

		if (definition.ModelScene == null)
			return;

		var instance = definition.ModelScene.Instantiate<Node3D>();
		_weaponAttachment.AddChild(instance);
		_attachedWeaponModel = instance;

		// A swap mid-life needs the fresh attachment hidden explicitly while presentation is suppressed.
		if (gruntPresentationSuppressed)
			instance.Visible = false;
	}

	private void ApplyGruntHold(bool wantsHold)
	{
		return;
	}

	private bool DetectReloadEdge(bool muzzleEmpty, CombatTimerState reload)
	{
		return false;
	}

	/// <summary>
	/// Hides the per-weapon WeaponView subtree before it renders. Uses the typed
	/// WeaponView reference when available, with a node search as fallback.
	/// </summary>
	private void HideWeaponViewModels()
	{
		if (!gruntPresentationSuppressed)
			return;

		if (_weaponView != null)
		{
			_weaponView.Visible = false;
			return;
		}

		FindWeaponViewModel(this);
	}

	private void FindWeaponViewModel(Node node)
	{
		foreach (var child in node.GetChildren())
		{
			if (child is Node3D view && IsWeaponViewModelNode(child.Name))
				view.Visible = false;
			else
				FindWeaponViewModel(child);
		}
	}

	private static bool IsWeaponViewModelNode(string name)
	{
		return name.Contains("ViewModel", StringComparison.OrdinalIgnoreCase) || name.StartsWith(nameof(WeaponView));
	}

	private float GetWeaponEngageRange()
	{
		return 0.0f;
	}

	private bool HasLineOfSight()
	{
		return false;
	}

	private Vector3 ComputeBaseAimDirection()
	{
		return Vector3.Zero;
	}

	private Vector3 ApplyAimInaccuracy(Vector3 direction)
	{
		return direction;
	}

	private bool ShouldUseAds(float distance, Vector3 aimDirection)
	{
		return false;
	}

	private void UpdateWeaponAdsVisual(bool ads)
	{
	}

	/// <summary>
	/// Clears AI input state.
	/// ADS tracking is left alone — the real ADS button hold/release handles it.
	/// </summary>
	private void ClearAIInput()
	{
		_aiInputState = new AIInputState();
	}

	private void DropWeaponBeforeDeath()
	{
		if (_weaponInventory != null)
			_weaponInventory.EquippedWeapon = WeaponType.None;
	}

	private void StopWeaponActivity()
	{
		_weaponController?.ReleaseFire();
		ClearAIInput();
	}

	private void OnSpawnEnabledChanged()
	{
		// Base class already mirrors spawn_enabled into _spawnEnabled for the level generator;
		// re-run that here so the legacy weaponsEnabled / UseWeapons wiring keeps working.
		var wasEnabled = weaponsEnabled;
		// weaponsEnabled always follows _spawnEnabled. Only the edge below carries extra work.
		weaponsEnabled = _spawnEnabled;

		// When a grunt becomes spawn-enabled, register it as an armed combatant.
		if (weaponsEnabled && !wasEnabled)
		{
			// Registration happens only on the false-to-true edge, keyed by GetUniversalElement().
			// A later edge overwrites the same entry.
			ENUM_REPORT_VICTIM.ELEMENTS_CONTENDING[GetUniversalElement()] = new Godot.Collections.Dictionary<StringName, Variant>
			{
				{ "UseWeapons", UseWeapons },
				{ "AttachedScenes", new Array<PackedScene>() },
			};
			if (_weaponController != null)
				_weaponController.UseWeapons = UseWeapons;
		}
	}

	private void OnDeath(float amount, Node source, Arena2006.Networking.ENUM_DAMAGE_TYPE damageType)
	{
		ArenaLog.Write($"[Grunt.OnDeath] {Name} isGS={Multiplayer.GetUniqueId() == 1} isLocal={hasStateAuthority()} amount={amount:F1} source={source?.Name ?? "null"}");
		// The blackboard is marked dead before weapon shutdown so behaviour logic stops issuing
		// fire during the same call.
		BehaviorTree.GetBlackboard()?.Set("alive", false);
		StopWeaponActivity();
		DropWeaponBeforeDeath();
		// Server death effects wait for the next idle frame. Skeleton and tween work therefore
		// happens outside the damage callback that triggered OnDeath.
		CallDeferred(MethodName.ApplyServerDeathEffectsDeferred);
		Rpc(MethodName.RpcGruntDied);
    }

	private void ApplyServerDeathEffectsDeferred()
	{
        _weaponInventory?.InhibitReloads();
		gruntHasDied = true;
		SetProcess(false);
        HideWeaponViewModels();

		// _skeleton is dereferenced with !, so a grunt without a resolved SkeletonPath throws
		// here.
		var leftLegBone = _skeleton!.FindBone("mixamorig_Leg_Left");
		var rightLegBone = _skeleton!.FindBone("mixamorig_Leg_Right");
		var leftFootBone = _skeleton!.FindBone("mixamorig_Foot_Left");
		var spine1Bone = _skeleton!.FindBone("mixamorig_Spine1");
		var spine2Bone = _skeleton!.FindBone("mixamorig_Spine2");
		var leftShoulderBone = _skeleton!.FindBone("mixamorig_Shoulder_Left");

		var pelvis = GetNode<Node3D>("Model/GruntModel/Rig/Skeleton3D/Physical Bone Pelvis");

		// The six bones ease back to Identity in parallel over 0.2 s. Back/Out overshoots slightly
		// before settling.
		var boneTween = _skeleton!.CreateTween().SetParallel();
		boneTween.TweenMethod(Callable.From<Quaternion>((val) => { _skeleton!.SetBonePoseRotation(leftLegBone, val); }), _skeleton!.GetBonePoseRotation(leftLegBone), Quaternion.Identity, 0.2f).SetTrans(Tween.TransitionType.Back).SetEase(Tween.EaseType.Out);
		boneTween.TweenMethod(Callable.From<Quaternion>((val) => { _skeleton!.SetBonePoseRotation(rightLegBone, val); }), _skeleton!.GetBonePoseRotation(rightLegBone), Quaternion.Identity, 0.2f).SetTrans(Tween.TransitionType.Back).SetEase(Tween.EaseType.Out);
		boneTween.TweenMethod(Callable.From<Quaternion>((val) => { _skeleton!.SetBonePoseRotation(leftFootBone, val); }), _skeleton!.GetBonePoseRotation(leftFootBone), Quaternion.Identity, 0.2f).SetTrans(Tween.TransitionType.Back).SetEase(Tween.EaseType.Out);
		boneTween.TweenMethod(Callable.From<Quaternion>((val) => { _skeleton!.SetBonePoseRotation(spine1Bone, val); }), _skeleton!.GetBonePoseRotation(spine1Bone), Quaternion.Identity, 0.2f).SetTrans(Tween.TransitionType.Back).SetEase(Tween.EaseType.Out);
		boneTween.TweenMethod(Callable.From<Quaternion>((val) => { _skeleton!.SetBonePoseRotation(spine2Bone, val); }), _skeleton!.GetBonePoseRotation(spine2Bone), Quaternion.Identity, 0.2f).SetTrans(Tween.TransitionType.Back).SetEase(Tween.EaseType.Out);
		boneTween.TweenMethod(Callable.From<Quaternion>((val) => { _skeleton!.SetBonePoseRotation(leftShoulderBone, val); }), _skeleton!.GetBonePoseRotation(leftShoulderBone), Quaternion.Identity, 0.2f).SetTrans(Tween.TransitionType.Back).SetEase(Tween.EaseType.Out);

		// The pelvis is unfrozen only when the node really is a PhysicalBone3D. Any other node
		// type leaves it untouched.
		if (pelvis is PhysicalBone3D physicalPelvis)
			physicalPelvis.Freeze = false;

		// DeathStart runs 300 ms after the deferred call, 100 ms after the 0.2 s bone tween has
		// finished.
		Task.Delay(300).GetAwaiter().OnCompleted(() => {
			DeathStart();
		});
	}

    private void ApplyClientDeathEffectsDeferred()
    {
		StartRagdoll();

		// First-person local victim: tilt the camera toward the upper edge of the body
		// so the corpse framing lines up.
		if (IsLocalPlayerDeath())
		{
			// Head height is taken as 1.7 above the node origin, just under HitboxHeight 1.8.
			var modelHeadY = _getPosition().Y + 1.7f;
			if (hasInputAuthority())
				PlayerInput.TiltToBodyCenter(modelHeadY);
		}
    }

    public void StartRagdoll()
	{
 		_skeleton!.PhysicalBonesStartSimulation();

		// Physics simulation starts for every grunt, but _ragdollActive is set only for a
		// local-player death.
		if (IsLocalPlayerDeath())
		{
			_ragdollActive = true;
		}
	}

    internal void StopRagdoll()
    {
        _skeleton?.PhysicalBonesStopSimulation();
    }

	private void MoveTo(Vector3 position, float yaw)
	{
		Teleport(position, new Quaternion(Vector3.Up, yaw).Normalized());
	}

	public void AttackTarget(Node target)
	{
		return;
	}

    /// <summary>
    /// Restores full health and re-enables the grunt. Called by RespawnCoordinator.Server
    /// after this grunt has been placed at its spawn position.
    /// </summary>
	private void Revive()
	{
		// Health, spawn and presentation flags change only on the server. Other peers keep their
		// values until synced.
		if (IsServer())
		{
			Health = 100f;
			spawn_enabled = true;
			// MaxHealth is copied after Health is set, so both end at 100.
			MaxHealth = Health;
			gruntPresentationSuppressed = false;
			gruntHasDied = false;
		}

		ZetaStateTicker.Play(this);
		CallDeferred(MethodName.ResetRuntimeState);
	}

	/// <summary>Returns the grunt's character basis, mirroring Player.GetCharacterBasis().</summary>
	public new Basis? GetCharacterBasis() => _movementController?.GetCharacterBasis();

	/// <summary>
	/// This is declared with new and hides the base member, so BaseEnemy code reading
	/// _movementController does not see this property.
	/// </summary>
	protected new MovementController? _movementController { get; set; }

	public MovementController? GetMovementController() => _movementController;

	/// <summary>Returns the model root node containing the rig and mesh.</summary>
	public Node3D? GetModelRoot() => _mesh;

	/// <summary>Returns the currently attached weapon model, or null if none equipped.</summary>
	public Node3D? GetAttachedWeaponModel() => _attachedWeaponModel;

	/// <summary>Returns the grunt's weapon inventory.</summary>
	public WeaponInventory? GetWeaponInventory() => _weaponInventory;

	/// <summary>Grunt's forward facing direction.</summary>
	public Vector3 GetViewDirection() => -Basis.Z;

	public Node3D GetProjectileOrigin()
	{
		return null;
	}

	/// <summary>
	/// Creates a per-instance duplicate of the body mesh's surface-0 material so setting
	/// AlbedoColor below does not bleed across all grunts sharing the same imported .tres.
	/// </summary>
	private void InitializeBodyMaterial()
	{
		if (_bodyMesh == null) return;
		var src = _bodyMesh.GetSurfaceOverrideMaterial(0);
		if (src is not StandardMaterial3D std) return;
		// Surface 0 gets its own copy, so the AlbedoColor write in SetGruntColor touches only this
		// grunt. Non-StandardMaterial3D surfaces are left unchanged.
		var dup = (StandardMaterial3D)std.Duplicate();
		_bodyMesh.SetSurfaceOverrideMaterial(0, dup);
		_bodyMaterial = dup;
	}

	/// <summary>
	/// Paints the body mesh with a color jittered around the base color. Per-instance only; the
	/// source .tres stays untouched so other instances keep their own roll.
	/// No-op if the body mesh has no resolvable material.
	/// On the server, survival phases replace the base color with the phase palette color.
	/// </summary>
	private void SetGruntColor()
	{
		if (_bodyMesh == null) return;
		// The live override is preferred, with the cached duplicate as a fallback if the override
		// is no longer a StandardMaterial3D.
		var mat = _bodyMesh.GetSurfaceOverrideMaterial(0) as StandardMaterial3D ?? _bodyMaterial;
		if (mat == null) return;

		var baseColor = BaseColor;

		if (!Engine.IsEditorHint())
		{
			if (IsServer())
			{
				// At the max phase, and with no wave or phase, the base color stays in place. A
				// BaseColor delegate takes priority over PhaseColor.
				if (gm.SurvivalWave != null && gm.SurvivalWave.Ctx.SurvivalPhase != null && !gm.SurvivalWave.Ctx.SurvivalPhase.IsMaxPhase())
					baseColor = gm.SurvivalWave.Ctx.SurvivalPhase.BaseColor?.Invoke() ?? gm.SurvivalWave.Ctx.SurvivalPhase.PhaseColor;
			}
			else if (HasMeta("survival_phase_color"))
			{
				// Clients cannot read the wave context, so the phase color arrives as node
				// metadata.
				baseColor = GetMeta("survival_phase_color").AsColor();
			}
		}

		Color c;
		if (RandomizeColor)
		{
			float jitter = ColorJitter;
			// Each channel is jittered independently and clamped to [0, 1]. Alpha is kept. Base R
			// 0.25 with jitter 0.1 lands between 0.15 and 0.35.
			c = new Color(
				Mathf.Clamp(baseColor.R + (float)GD.RandRange(-jitter, jitter), 0f, 1f),
				Mathf.Clamp(baseColor.G + (float)GD.RandRange(-jitter, jitter), 0f, 1f),
				Mathf.Clamp(baseColor.B + (float)GD.RandRange(-jitter, jitter), 0f, 1f),
				baseColor.A);
		}
		else
		{
			c = baseColor;
		}

		// The rolled color replaces the inspector GruntColor at runtime.
		GruntColor = c;
		mat.AlbedoColor = GruntColor;
	}

	private void UpdateAnimations()
	{
		return;
	}
}
