using System;
using Arena2006.Entities.Enemy.Behaviors;
using Arena2006.Entities.Player;
using Arena2006.Networking;
using Godot;

/// <summary>
/// Common body of every enemy: health and death, spawn enabling, revive, voice and color settings,
/// and the authority checks the subclasses ask for. Subclasses hear about damage, death, spawn
/// changes and revives through the events below.
/// </summary>
public partial class BaseEnemy : CharacterBody3D, IDamageable
{
    // ── Inspector: voice ────────────────────────────────────────────────────
    [Export] public bool voiceEnabled = true;
    [Export] public float voiceVolumeDb = 0f;
    [Export] public float voiceUnitSize = 10f;
    [Export] public float voiceMaxDistance = 40f;
    [Export] public Godot.Collections.Array<AudioStreamMP3> heyNames1 = new();
    [Export] public Godot.Collections.Array<AudioStreamMP3> heyNames2 = new();

    // ── Inspector: appearance ───────────────────────────────────────────────
    [Export] public Color BaseColor = new(0.25f, 0.3f, 0.68f);
    [Export] public float ColorJitter = 0.06f;
    [Export] public bool RandomizeColor = true;
    [Export] public NodePath MeshPath = new("Model");

    /// <summary>
    /// With HitboxYOffset at half of HitboxHeight (0.9 = 1.8 / 2), the capsule spans from the
    /// origin up to 1.8.
    /// </summary>
    [Export] public float HitboxRadius = 0.4f;
    [Export] public float HitboxHeight = 1.8f;
    [Export] public float HitboxYOffset = 0.9f;

    public float Health { get; set; } = 100f;
    public float MaxHealth { get; set; } = 100f;
    public bool IsDead { get; protected set; }
    /// <summary>True while spawning is disabled: hidden and not processing.</summary>
    public bool IsDormant { get; protected set; }

    /// <summary>Spawn flag under the level generator's name; SetSpawnEnabled keeps both in step.</summary>
    public bool spawn_enabled;
    protected bool _spawnEnabled;

    protected bool gruntHasDied;
    protected bool gruntPresentationSuppressed;
    protected bool weaponsEnabled;
    protected double _passedStateSyncDelta;

    protected AnimationPlayer _animationPlayer;
    protected MovementController _movementController;
    protected BehaviorTree BehaviorTree { get; } = new();
    /// <summary>Survival wave context; its SurvivalWave stays null until a survival wave sets it.</summary>
    protected GameManager gm { get; } = new();

    /// <summary>Raised after damage lowered Health: amount, this enemy, source, damage type.</summary>
    protected event Action<float, IDamageable, Node, ENUM_DAMAGE_TYPE> DamageApplied;
    /// <summary>Raised once when damage brings Health to 0: killing amount, source, damage type.</summary>
    protected event Action<float, Node, ENUM_DAMAGE_TYPE> Died;
    protected event Action SpawnEnabledChanged;
    protected event Action Revived;

    /// <summary>Last hit direction scaled by its damage, for the ragdoll to push with.</summary>
    protected Vector3 _ragdollImpulse;
    private ulong _spawnTicksMsec;
    // Collision bits the live body had before DeathStart cleared them; Revive gives them back.
    private uint _liveCollisionLayer;
    private uint _liveCollisionMask;
    private bool _collisionCleared;

    public override void _EnterTree()
    {
        AddToGroup("enemies");
        _spawnTicksMsec = Time.GetTicksMsec();
    }

    public void ApplyDamage(int amount, long instigatorPeerId, WeaponType weaponType)
    {
        if (IsDead || IsDormant)
            return;

        Health = Mathf.Max(Health - amount, 0f);
        // Weapon hits carry no source node, only the instigator's peer id.
        DamageApplied?.Invoke(amount, this, null, ENUM_DAMAGE_TYPE.WEAPON);

        if (Health <= 0f)
        {
            IsDead = true;
            Died?.Invoke(amount, null, ENUM_DAMAGE_TYPE.WEAPON);
        }
    }

    public void SetSpawnEnabled(bool enabled)
    {
        spawn_enabled = enabled;
        _spawnEnabled = enabled;
        Visible = enabled;
        IsDormant = !enabled;
        SetProcess(enabled);
        SetPhysicsProcess(enabled);
        SpawnEnabledChanged?.Invoke();
    }

    public void Revive(Vector3 position)
    {
        GlobalPosition = position;
        IsDead = false;
        Health = MaxHealth;
        if (_collisionCleared)
        {
            CollisionLayer = _liveCollisionLayer;
            CollisionMask = _liveCollisionMask;
            _collisionCleared = false;
        }
        // A dormant enemy stays inactive until SetSpawnEnabled(true).
        SetProcess(!IsDormant);
        SetPhysicsProcess(!IsDormant);
        _spawnTicksMsec = Time.GetTicksMsec();
        Revived?.Invoke();
    }

    /// <summary>
    /// Leaves a dead body in place: no processing and no collision until Revive.
    /// </summary>
    protected void DeathStart()
    {
        IsDead = true;
        SetProcess(false);
        SetPhysicsProcess(false);
        if (!_collisionCleared)
        {
            _liveCollisionLayer = CollisionLayer;
            _liveCollisionMask = CollisionMask;
            _collisionCleared = true;
        }
        CollisionLayer = 0;
        CollisionMask = 0;
    }

    public void RecordRagdollImpulse(Vector3 hitDirection, int amount)
    {
        _ragdollImpulse = hitDirection * amount;
    }

    /// <summary>
    /// Resolves path into node. A missing node prints an error naming the export and returns false.
    /// </summary>
    protected bool ValidateNode<T>(ref T node, NodePath path, string name) where T : Node
    {
        node = GetNodeOrNull<T>(path);
        if (node != null)
            return true;

        GD.PushError($"{Name}: {name} '{path}' does not point to a {typeof(T).Name}");
        return false;
    }

    /// <summary>Seconds since this enemy entered the tree or was last revived.</summary>
    protected float TimeSinceSpawn() => (Time.GetTicksMsec() - _spawnTicksMsec) / 1000f;

    protected Vector3 _getPosition() => GlobalPosition;

    protected bool hasStateAuthority() => IsMultiplayerAuthority();

    protected bool hasInputAuthority() => IsMultiplayerAuthority();

    protected bool IsServer() => Multiplayer.IsServer();

    protected bool willRenderClient() => !gruntPresentationSuppressed;

    /// <summary>An enemy is never the local player's own body.</summary>
    protected bool IsLocalPlayerDeath() => false;

    /// <summary>
    /// Hides the enemy while its presentation is suppressed. Showing it again is left to the
    /// caller, which may delay it.
    /// </summary>
    protected void ApplyClientPresentationMode()
    {
        if (gruntPresentationSuppressed)
            Visible = false;
    }

    protected void Teleport(Vector3 position, Quaternion rotation)
    {
        GlobalPosition = position;
        Quaternion = rotation;
    }

    /// <summary>Stable per-instance key for the victim report tables.</summary>
    protected int GetUniversalElement() => (int)GetInstanceId();

    public Basis GetCharacterBasis() => _movementController?.GetCharacterBasis() ?? Basis;

    protected override void SaveGodotObjectData(Godot.Bridge.GodotSerializationInfo info)
    {
        base.SaveGodotObjectData(info);
        info.AddProperty(PropertyName.Health, Variant.From(Health));
        info.AddProperty(PropertyName.MaxHealth, Variant.From(MaxHealth));
        info.AddProperty(PropertyName.IsDead, Variant.From(IsDead));
        info.AddProperty(PropertyName.IsDormant, Variant.From(IsDormant));
        info.AddProperty(PropertyName.spawn_enabled, Variant.From(spawn_enabled));
    }
}
