/*
 * Declares per-peer runtime state for a Godot node. Most collections are keyed by the integer peer
 * id: player bodies, spawn versions, respawn ticks, names, underglow colors, flashlight flags and
 * vehicles. Alongside these sit the kill-plane settings, console access, session-settings voting
 * and map-barrier tracking, plus scratch collections and one shared input object.
 */
using Godot;
using System.Collections.Generic;


public partial class PlayerRuntimeManager : Node
{
	/// <summary>
	/// Cached once as static readonly StringName values, so calls that use these snake_case method
	/// names don't build a new StringName each time.
	/// </summary>
	private static readonly StringName ApplyAuthoritativeSpawnMethod = "apply_authoritative_spawn";
	private static readonly StringName SetLocalPlayerActiveMethod = "set_local_player_active";
	private static readonly StringName ConsumeRespawnRequestMethod = "consume_respawn_request";
	private static readonly StringName IsInAuthoritativeSpawnGraceMethod = "is_in_authoritative_spawn_grace";

	/// <summary>
	/// One proposal's record. The eligible, yes and no sets are HashSets of peer ids, so a peer
	/// appears at most once in each set.
	/// </summary>
	private sealed class ActiveSessionSettingsVote
	{
		public int ProposalId { get; init; }
		public int ProposerPeerId { get; init; }
		public string ProposerName { get; init; } = string.Empty;
		public GameSessionSettings ProposedSettings { get; init; } = new();
		/// <summary>
		/// Absolute expiry in milliseconds, in the same unit as _sessionSettingsVoteTimeoutMs.
		/// </summary>
		public ulong ExpiresAtMs { get; init; }
		public HashSet<int> EligiblePeerIds { get; } = new();
		public HashSet<int> YesPeerIds { get; } = new();
		public HashSet<int> NoPeerIds { get; } = new();
	}

	private readonly Dictionary<int, CharacterBody3D> _players = new();
	private readonly Dictionary<int, int> _spawnVersions = new();
	private readonly Dictionary<int, int> _lastManualRespawnTick = new();
	private readonly Dictionary<int, int> _lastKillPlaneRespawnTick = new();
	private readonly Dictionary<int, int> _announcedTeamAssignments = new();
	private readonly Dictionary<int, Vector3> _savedPlayerPositions = new();
	private readonly HashSet<int> _gameModeJoinedPeers = new();
	private readonly HashSet<int> _pendingGameModeJoins = new();
	private readonly HashSet<int> _pendingCombatRespawns = new();
	private readonly HashSet<int> _authenticatedConsolePeers = new();
	private readonly HashSet<int> _warnedSkippedSnapshotEntityIds = new();
	private readonly HashSet<int> _remotePeerIds = new();
	/// <summary>
	/// These scratch collections are readonly, so each keeps the same instance for the node's
	/// lifetime.
	/// </summary>
	private readonly HashSet<int> _activePeerIdScratch = new();
	private readonly Dictionary<int, string> _playerNames = new();
	private readonly Dictionary<int, Color> _playerUnderglowColors = new();
	private readonly Dictionary<int, bool> _playerFlashlightOn = new();
	private readonly List<KeyValuePair<int, CharacterBody3D>> _playerIterationScratch = new();
	private readonly List<int> _playerPeerIdScratch = new();
	private readonly RandomNumberGenerator _spawnRng = new();
	/// <summary>
	/// Height in world units: the kill plane starts 20 units below the origin.
	/// </summary>
	private float _killPlaneY = -20.0f;
	private int _killPlaneProbeStartTick = -1;
	private int _lastLocalKillPlaneRequestTick = -1000000;
	private string _consolePassword = string.Empty;
	private string _currentMapName = "unknown";
	private string _currentMapPath = string.Empty;
	/// <summary>
	/// Proposal ids start at 1 and are handed out from this counter.
	/// </summary>
	private int _nextSessionSettingsVoteProposalId = 1;
	/// <summary>
	/// 30000 ms gives a vote 30 seconds.
	/// </summary>
	private ulong _sessionSettingsVoteTimeoutMs = 30000;
	private ulong _testVoteAutoDelayMs = 500;
	private string _testVoteProposalModeId = string.Empty;
	private string _testVoteProposalMapKey = string.Empty;
	private string _testVoteAutoChoice = string.Empty;
	/// <summary>
	/// Number of frames counted as startup warmup.
	/// </summary>
	private int _processStartupWarmupFrames = 6;
	/// <summary>
	/// The eligible set and the acknowledged set are kept separately, by peer id.
	/// </summary>
	private readonly HashSet<int> _mapBarrierEligible = new();
	private readonly HashSet<int> _mapBarrierAcked = new();

	/// <summary>peer_id -> RaycastCar.</summary>
	private readonly Dictionary<int, RaycastCar> _peerToVehicle = new();

	/// <summary>
	/// One CarInputState instance, created with the node and never reassigned.
	/// </summary>
	private readonly CarInputState _vehicleInputScratch = new CarInputState();
}
