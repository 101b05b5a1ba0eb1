/*
 * Keeps a pool of enemies already placed in the scene filling a survival round by reviving dead or
 * dormant ones at random spawn points, but only on the server or when no network controller
 * exists. Setup runs one step after ready: it gathers every BaseEnemy under the enemy root and the
 * Node3D spawn points, disables spawning on the whole pool, and only then turns processing on.
 * Each frame reads the active survival mode; a round ending despawns the pool once, and a new
 * round or wave restarts the first-spawn delay. The wave number sets the target count, burst size
 * and the interval between bursts.
 */
using Godot;
using Arena2006.Systems.Logging;
using System.Collections.Generic;

public partial class SurvivalEnemySpawner : Node
{
    /// <summary>
    /// If this path does not resolve, the current scene is searched instead.
    /// </summary>
    [Export] public NodePath EnemyRootPath { get; set; } = new("..");
    [Export] public NodePath SpawnPointsPath { get; set; } = new("../SurvivalEnemySpawns");
    /// <summary>
    /// The live target is also capped by how many enemies the pool holds.
    /// </summary>
    [Export(PropertyHint.Range, "1,32,1")] public int MaximumActiveEnemies { get; set; } = 12;
    [Export(PropertyHint.Range, "0.5,60,0.1")] public float FirstSpawnDelaySeconds { get; set; } = 1.0f;

    private readonly List<BaseEnemy> _pool = new();
    private readonly List<Node3D> _spawnPoints = new();

    /// <summary>
    /// Counts down only while fewer enemies are active than the wave's target.
    /// </summary>
    private double _spawnTimer;
    private int _lastWave;
    /// <summary>
    /// Remembers whether the previous frame was inside an active round, so the pool is despawned
    /// once when the round ends.
    /// </summary>
    private bool _wasActive;
    private NetworkController _networkController;
    private AIDirector _aiDirector;

    public override void _Ready()
    {
        _networkController = GetNodeOrNull<NetworkController>("/root/NetworkController");
        // Processing stays off until InitializeSpawner has gathered the pool and spawn points.
        SetProcess(false);
        // Deferred so the rest of the scene has entered the tree before enemies and spawn points
        // are looked up.
        CallDeferred(MethodName.InitializeSpawner);
    }

    private void InitializeSpawner()
    {
        _aiDirector = GetTree().CurrentScene?.GetNodeOrNull<AIDirector>("AIDirector");
        CollectPool();
        CollectSpawnPoints();
        DespawnAll();
        SetProcess(true);
    }

    public override void _Process(double delta)
    {
        // Non-server peers do no spawning at all.
        if (!ShouldRunAuthoritatively())
        {
            return;
        }

        var survivalMode = GameModeManager.Instance?.ActiveMode as SurvivalMode;
        if (survivalMode == null || !survivalMode.IsRoundActive)
        {
            if (_wasActive)
            {
                DespawnAll();
            }
            _wasActive = false;
            return;
        }

        // A wave of 0 or less is treated as wave 1.
        int wave = Mathf.Max(survivalMode.CurrentWave, 1);
        // A new round or new wave waits FirstSpawnDelaySeconds (1 s by default) before its first
        // burst.
        if (!_wasActive || wave != _lastWave)
        {
            _spawnTimer = FirstSpawnDelaySeconds;
            _lastWave = wave;
            _wasActive = true;
        }

        int desiredActive = GetTargetActiveCount(wave);
        int activeEnemies = CountActiveEnemies();

        // Returning here also pauses the countdown while the target is met.
        if (activeEnemies >= desiredActive)
        {
            return;
        }

        _spawnTimer -= delta;
        if (_spawnTimer > 0.0)
        {
            return;
        }

        // Example: wave 8 has a burst of 3 and a target of 10; with 8 active, only 2 are spawned.
        int spawnCount = Mathf.Min(GetSpawnBurstCount(wave), desiredActive - activeEnemies);
        for (int index = 0; index < spawnCount; index++)
        {
            // Stops early when there are no spawn points or no dead or dormant enemy to reuse.
            if (!TrySpawnEnemy(wave))
            {
                break;
            }
        }

        // The interval is reset even if the burst spawned nothing.
        _spawnTimer = GetSpawnIntervalSeconds(wave);
    }

    private void CollectPool()
    {
        _pool.Clear();
        Node root = GetNodeOrNull<Node>(EnemyRootPath) ?? GetTree().CurrentScene;
        if (root == null)
        {
            return;
        }

        CollectEnemiesRecursive(root);
    }

    private void CollectEnemiesRecursive(Node node)
    {
        if (node is BaseEnemy enemy && !_pool.Contains(enemy))
        {
            _pool.Add(enemy);
        }

        foreach (Node child in node.GetChildren())
        {
            CollectEnemiesRecursive(child);
        }
    }

    private void CollectSpawnPoints()
    {
        _spawnPoints.Clear();
        Node pointsRoot = GetNodeOrNull<Node>(SpawnPointsPath);
        if (pointsRoot == null)
        {
            return;
        }

        // Only direct children count as spawn points.
        foreach (Node child in pointsRoot.GetChildren())
        {
            if (child is Node3D point)
            {
                _spawnPoints.Add(point);
            }
        }
    }

    private int CountActiveEnemies()
    {
        int activeCount = 0;
        foreach (BaseEnemy enemy in _pool)
        {
            if (IsEnemyAvailable(enemy) && !enemy.IsDead && !enemy.IsDormant)
            {
                activeCount++;
            }
        }

        return activeCount;
    }

    private bool TrySpawnEnemy(int wave)
    {
        if (_spawnPoints.Count == 0)
        {
            return false;
        }

        BaseEnemy enemy = GetReusableEnemy();
        if (enemy == null)
        {
            return false;
        }

        Node3D spawnPoint = PickSpawnPoint();
        Vector3 spawnPosition = spawnPoint.GlobalPosition;

        WeaponType selectedWeapon = WeaponType.None;
        if (enemy is GruntEnemy grunt)
        {
            selectedWeapon = SurvivalMode.GetGruntWeaponForWave(wave);
            // The loadout is applied before Revive.
            SurvivalMode.ApplyGruntWaveLoadout(grunt.GetWeaponInventory(), wave);
        }

        enemy.SetSpawnEnabled(true);
        enemy.Revive(spawnPosition);

        if (enemy is GruntEnemy reviveGrunt)
        {
            _aiDirector?.RegisterGrunt(reviveGrunt);
        }

        Log.Game("survival_enemy_spawned",
            ("wave", wave),
            ("weapon", selectedWeapon),
            ("enemy", enemy.Name),
            ("spawn_point", spawnPoint.Name),
            ("active", CountActiveEnemies()));

        return true;
    }

    private BaseEnemy GetReusableEnemy()
    {
        var available = new List<BaseEnemy>();

        foreach (BaseEnemy enemy in _pool)
        {
            if (!IsEnemyAvailable(enemy))
            {
                continue;
            }

            // Only dead or dormant enemies are reused; live ones are skipped.
            if (!enemy.IsDead && !enemy.IsDormant)
            {
                continue;
            }

            available.Add(enemy);
        }

        if (available.Count == 0)
        {
            return null;
        }

        int index = (int)(GD.Randi() % (uint)available.Count);
        return available[index];
    }

    private Node3D PickSpawnPoint()
    {
        // Callers must ensure the list is not empty; TrySpawnEnemy checks this before calling.
        int index = (int)(GD.Randi() % (uint)_spawnPoints.Count);
        return _spawnPoints[index];
    }

    private void DespawnAll()
    {
        foreach (BaseEnemy enemy in _pool)
        {
            if (IsEnemyAvailable(enemy))
            {
                // Enemies stay in the pool, so a later round can revive them.
                enemy.SetSpawnEnabled(false);
            }
        }
    }

    private bool ShouldRunAuthoritatively()
    {
        return _networkController == null || _networkController.IsServer;
    }

    private int GetTargetActiveCount(int wave)
    {
        // Example: wave 6 gives 5 + 3 = 8.
        int desired = wave switch
        {
            1 => 2,
            2 => 3,
            3 => 5,
            _ => 5 + (wave - 3),
        };

        // Example: wave 12 wants 14, but the default cap of 12 limits it to 12 when the pool is
        // large enough.
        return Mathf.Clamp(desired, 1, Mathf.Min(MaximumActiveEnemies, _pool.Count));
    }

    private static int GetSpawnBurstCount(int wave)
    {
        if (wave < 4)
        {
            return 1;
        }

        // Waves 4–5 give 1, waves 6–7 give 2, and wave 8 and later give 3.
        return Mathf.Clamp(1 + (wave - 4) / 2, 1, 3);
    }

    private static float GetSpawnIntervalSeconds(int wave)
    {
        // From wave 4 the interval drops by 0.35 s per wave from 4 s (wave 4 gives 3.65 s) and
        // reaches the 1.25 s floor at wave 11.
        return wave switch
        {
            1 => 8.0f,
            2 => 6.5f,
            3 => 4.0f,
            _ => Mathf.Max(1.25f, 4.0f - (wave - 3) * 0.35f),
        };
    }

    private static bool IsEnemyAvailable(BaseEnemy enemy)
    {
        // Filters out enemies that were freed but are still listed in the pool.
        return enemy != null && GodotObject.IsInstanceValid(enemy);
    }
}
