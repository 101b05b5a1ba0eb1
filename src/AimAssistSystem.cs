using Godot;
using System;
using System.Collections.Generic;

/// <summary>
/// System that provides aim assistance for controller players.
/// Slows camera movement near targets and applies gentle rotation toward them.
/// </summary>
public class AimAssistSystem
{
    /// <summary>
    /// Radius around cursor where aim slowdown activates (normalized screen units 0-1)
    /// </summary>
    public float SlowdownRadius { get; set; } = 0.16f;
    
    /// <summary>
    /// Radius around cursor where rotation assist activates (normalized screen units 0-1)
    /// </summary>
    public float RotationAssistRadius { get; set; } = 0.10f;
    
    /// <summary>
    /// Maximum distance to look for targets (world units - search range)
    /// </summary>
    public float MaxAssistRange { get; set; } = 65.0f;

    /// <summary>
    /// Adds a small hysteresis bonus to the current target so micro-adjustments
    /// do not flick aim to whichever enemy is an infinitesimal amount nearer.
    /// </summary>
    public float CurrentTargetScoreBias { get; set; } = 0.72f;
    
    // Cached references
    private Camera3D _camera;
    private Node3D _localPlayer;
    private Node3D _currentTarget;
    
    /// <summary>
    /// Represents a valid target for aim assist
    /// </summary>
    private struct AimTarget
    {
        public Node3D Entity;
        public Vector3 WorldPosition;
        public Vector2 ScreenPosition;
        public float Distance;
        public float AngleFromCenter; // Normalized units relative to the half screen size
        public Vector2 ScreenOffset; // Offset from center (in normalized units)
    }
    
    /// <summary>
    /// Initialize with camera and local player references
    /// </summary>
    public void Initialize(Camera3D camera, Node3D localPlayer)
    {
        _camera = camera;
        _localPlayer = localPlayer;
    }
    
    /// <summary>
    /// Process controller input delta and apply aim assist.
    /// </summary>
    /// <param name="inputDelta">Raw controller input delta (right stick)</param>
    /// <param name="delta">Physics delta for correction timing</param>
    /// <param name="isAiming">Whether the player is aiming/scoped (for sticky aim)</param>
    /// <returns>Modified input delta with aim assist applied</returns>
    public Vector2 ProcessLookDelta(Vector2 inputDelta, float delta, bool isAiming)
    {
        // Without a camera and player there is nothing to project or exclude, so the stick input
        // passes through unchanged.
        if (_camera == null || _localPlayer == null) return inputDelta;
        
        var settings = InputSettings.Instance;
        if (settings == null) return inputDelta;
        
        bool slowdownEnabled = settings.AimSlowdownEnabled;
        bool rotationEnabled = settings.AimRotationEnabled;
        // Sticky correction only runs while aiming, even when the setting is on.
        bool stickyEnabled = settings.AimStickyEnabled && isAiming;
        
        if (!slowdownEnabled && !rotationEnabled && !stickyEnabled)
            return inputDelta;
        
        // Find best target
        var bestTarget = FindBestTarget();
        if (!bestTarget.HasValue) return inputDelta;
        
        Vector2 modifiedDelta = inputDelta;
        
        // Apply aim slowdown
        if (slowdownEnabled)
        {
            // Example: strength 0.6 and a target 0.04 from center with a 0.16 radius gives a
            // factor of 0.75, so look speed scales by 1 - 0.45 = 0.55.
            float slowdownFactor = CalculateSlowdownFactor(bestTarget.Value);
            float slowdownStrength = settings.AimSlowdownStrength;
            modifiedDelta *= 1.0f - (slowdownStrength * slowdownFactor);
        }
        
        // Apply rotation assist (only when input is active)
        if (rotationEnabled && inputDelta.LengthSquared() > 0.001f)
        {
            // The pull is computed from the raw input, not the slowed delta, so its size follows
            // the stick deflection the player actually applied.
            Vector2 rotationPull = CalculateRotationPull(bestTarget.Value, inputDelta);
            float rotationStrength = settings.AimRotationStrength;
            modifiedDelta += rotationPull * rotationStrength;
        }
        
        // Apply sticky aim correction (only when aiming)
        if (stickyEnabled)
        {
            // This runs even with the stick idle, so a held aim keeps drifting the target toward
            // center.
            Vector2 stickyCorrection = CalculateStickyCorrection(bestTarget.Value, delta);
            float stickyStrength = settings.AimStickyStrength;
            modifiedDelta += stickyCorrection * stickyStrength;
        }
        
        return modifiedDelta;
    }
    
    /// <summary>
    /// Find the best aim assist target using priority scoring
    /// </summary>
    private AimTarget? FindBestTarget()
    {
        if (_camera == null || _localPlayer == null) return null;
        
        var targets = GetValidTargets();
        
        AimTarget? best = null;
        // A lower score is better, so the search starts from the largest value.
        float bestScore = float.MaxValue;
        
        foreach (var target in targets)
        {
            // Priority scoring: balance between screen angle and distance
            // Closer targets get slight preference (multiply by small factor)
            float distanceFactor = Mathf.Clamp(target.Distance / MaxAssistRange, 0f, 1f) * 0.08f;
            float score = target.AngleFromCenter + distanceFactor;
            
            // The previous target may have been freed, so validity is checked before comparing.
            // With the 0.72 bias, a current target scoring 0.10 drops to 0.072 and beats that
            // 0.087 rival.
            if (_currentTarget != null && GodotObject.IsInstanceValid(_currentTarget) && target.Entity == _currentTarget)
            {
                score *= CurrentTargetScoreBias;
            }
            
            if (score < bestScore)
            {
                bestScore = score;
                best = target;
            }
        }
        
        // This is cleared when nothing qualifies, so the bias never carries over to a target that
        // reappears later.
        _currentTarget = best?.Entity;

        return best;
    }
    
    /// <summary>
    /// Get all valid targets for aim assist: players and enemies
    /// </summary>
    private List<AimTarget> GetValidTargets()
    {
        var targets = new List<AimTarget>();
        
        if (_camera == null || _localPlayer == null) return targets;
        
        var viewport = _camera.GetViewport();
        if (viewport == null) return targets;
        
        var screenSize = viewport.GetVisibleRect().Size;
        // Both axes are divisors when offsets are normalized below.
        if (screenSize.X <= 0 || screenSize.Y <= 0) return targets;
        
        // Use the fixed viewport center as the reference point for
        // distance/angle calculations rather than the crosshair position.
        var screenCenter = screenSize / 2f;

        AddTargetsFromGroup("players", targets, screenCenter);
        AddTargetsFromGroup("enemies", targets, screenCenter);

        return targets;
    }

    private void AddTargetsFromGroup(string groupName, List<AimTarget> targets, Vector2 screenCenter)
    {
        if (_camera == null || _localPlayer == null || !_localPlayer.IsInsideTree()) return;

        SceneTree tree = _localPlayer.GetTree();
        if (tree == null) return;

        var nodes = tree.GetNodesInGroup(groupName);
        foreach (var node in nodes)
        {
            if (node is not Node3D candidate) continue;
            TryAddTarget(candidate, targets, screenCenter);
        }
    }

    private void TryAddTarget(Node3D candidate, List<AimTarget> targets, Vector2 screenCenter)
    {
        if (_camera == null || _localPlayer == null) return;
        // The local player is never its own target, and freed nodes are skipped.
        if (candidate == _localPlayer || !GodotObject.IsInstanceValid(candidate)) return;

        if (candidate is IDamageable damageable && damageable.IsDead)
        {
            return;
        }

        if (candidate is PlayerCharacter player)
        {
            if (player.IsDead || IsFriendlyPlayer(player)) return;
        }
        else if (candidate is BaseEnemy enemy)
        {
            if (enemy.IsDead || enemy.IsDormant) return;
        }
        else if (candidate is not IDamageable)
        {
            return;
        }

        Vector3 worldPos = GetAimPoint(candidate);

        // Range is measured from the player body, while direction below is measured from the
        // camera.
        float distance = _localPlayer.GlobalPosition.DistanceTo(worldPos);
        if (distance > MaxAssistRange) return;

        Vector3 toTarget = worldPos - _camera.GlobalPosition;
        // This guards the Normalized call against a target sitting on the camera.
        if (toTarget.LengthSquared() <= 0.0001f) return;

        // A Godot camera looks along -Z. A dot product under 0.15 rejects targets more than about
        // 81 degrees off forward.
        Vector3 forward = -_camera.GlobalTransform.Basis.Z;
        float forwardDot = toTarget.Normalized().Dot(forward);
        if (forwardDot < 0.15f) return;

        // The raycast comes after the cheaper checks so it runs for fewer candidates.
        if (_camera.IsPositionBehind(worldPos) || !HasLineOfSight(candidate, worldPos)) return;

        // Convert to screen position
        Vector2 screenPos = _camera.UnprojectPosition(worldPos);

        // Calculate offset from screen center
        Vector2 screenOffset = screenPos - screenCenter;

        // Normalize each axis by the half-screen size on that axis
        Vector2 normalizedOffset = new Vector2(
            screenOffset.X / screenCenter.X,
            screenOffset.Y / screenCenter.Y
        );

        // This is a normalized screen distance, in the same units as both radii.
        float angleFromCenter = normalizedOffset.Length();

        // Check if within the slowdown radius
        if (angleFromCenter > SlowdownRadius) return;

        targets.Add(new AimTarget
        {
            Entity = candidate,
            WorldPosition = worldPos,
            ScreenPosition = screenPos,
            Distance = distance,
            AngleFromCenter = angleFromCenter,
            ScreenOffset = normalizedOffset
        });
    }

    private Vector3 GetAimPoint(Node3D target)
    {
        if (target is BaseEnemy enemy)
        {
            // The aim point sits 65% of the way up the hitbox above its Y offset.
            return enemy.GlobalPosition + Vector3.Up * (enemy.HitboxYOffset + enemy.HitboxHeight * 0.65f);
        }
        if (target is PlayerCharacter)
        {
            return target.GlobalPosition + Vector3.Up * 1.35f;
        }
        return target.GlobalPosition + Vector3.Up * 1.0f;
    }

    private bool IsFriendlyPlayer(PlayerCharacter player)
    {
        // If the local node is not a PlayerCharacter, every player counts as hostile.
        if (_localPlayer is not PlayerCharacter localPlayer) return false;

        var gameModeManager = GameModeManager.Instance;
        if (gameModeManager == null) return false;

        if (gameModeManager.ActiveMode?.TeamStructure == TeamStructure.FreeForAll)
        {
            return false;
        }

        int localPeerId = localPlayer.GetMultiplayerAuthority();
        int targetPeerId = player.GetMultiplayerAuthority();
        // With an unset authority (0 or below), a player counts as friendly only if both IDs
        // match. The same peer is always friendly.
        if (localPeerId <= 0 || targetPeerId <= 0 || localPeerId == targetPeerId)
        {
            return localPeerId == targetPeerId;
        }

        int localTeam = gameModeManager.GetTeamForPlayer(localPeerId);
        int targetTeam = gameModeManager.GetTeamForPlayer(targetPeerId);
        // A team of -1 is treated as unassigned and never friendly.
        return localTeam != -1 && localTeam == targetTeam;
    }
    
    private bool HasLineOfSight(Node3D target, Vector3 worldPos)
    {
        if (_camera == null || _localPlayer == null) return false;

        var space = _camera.GetWorld3D()?.DirectSpaceState;
        // Without a physics space, targets are assumed visible.
        if (space == null) return true;

        var query = PhysicsRayQueryParameters3D.Create(
            _camera.GlobalPosition,
            worldPos,
            uint.MaxValue,
            null
        );

        var localPlayerBody = _localPlayer as CollisionObject3D;
        // The local body is excluded so the ray from the camera does not hit the player's own
        // collider.
        if (localPlayerBody != null) query.Exclude = new Godot.Collections.Array<Rid> { localPlayerBody.GetRid() };

        var result = space.IntersectRay(query);
        if (result.Count == 0 || !result.ContainsKey("collider")) return true;

        Node collider = result["collider"].AsGodotObject() as Node;
        // A hit on the target or any of its child nodes, such as a hitbox, counts as visible.
        return collider == null || IsSameOrDescendant(collider, target);
    }

    private static bool IsSameOrDescendant(Node node, Node ancestor)
    {
        Node current = node;
        while (current != null)
        {
            if (current == ancestor) return true;
            current = current.GetParent();
        }
        return false;
    }
    
    /// <summary>
    /// Calculate slowdown factor based on distance from target.
    /// Closer to target = more slowdown (but minimum 0.0 to allow unrestricted final lock-on)
    /// </summary>
    private float CalculateSlowdownFactor(AimTarget target)
    {
        // Distance from center normalized (0 = at center, 1 = at edge of slowdown radius)
        float normalizedDistance = target.AngleFromCenter / SlowdownRadius;
        
        // Invert: closer = higher slowdown (linear falloff)
        float slowdownMultiplier = 1.0f - normalizedDistance;
        
        // Clamp between 0 and 1, allowing full slowdown when centered, none at edge
        return Mathf.Clamp(slowdownMultiplier, 0.0f, 1.0f);
    }
    
    /// <summary>
    /// Calculate rotation pull direction toward target.
    /// Gentle pull toward target center when stick is held.
    /// </summary>
    private Vector2 CalculateRotationPull(AimTarget target, Vector2 inputDelta)
    {
        // Only apply rotation within the rotation assist radius
        if (target.AngleFromCenter > RotationAssistRadius)
            return Vector2.Zero;
        
        // Direction from current aim to target (in screen space, normalized)
        Vector2 toTargetDir = -target.ScreenOffset.Normalized();
        
        // Scale pull strength based on current input direction and proximity
        float centeredness = 1.0f - (target.AngleFromCenter / RotationAssistRadius);
        
        // Only pull if player is trying to aim roughly toward the target
        Vector2 normalizedInput = inputDelta.Normalized();
        // The 0.3 threshold accepts input within about 72 degrees of the target direction.
        float alignment = toTargetDir.Dot(normalizedInput);
        
        // Apply pull only when the input is reasonably aligned with the target direction
        if (alignment > 0.3f)
        {
            // Example: 0.05 from center with a 0.10 radius gives centeredness 0.5, so full stick
            // (length 1) pulls 0.25 before strength is applied.
            return toTargetDir * centeredness * inputDelta.Length() * 0.5f;
        }
        
        return Vector2.Zero;
    }
    
    /// <summary>
    /// Calculate sticky aim correction to keep target near center.
    /// Only applies when close to center and aiming down sights.
    /// </summary>
    private Vector2 CalculateStickyCorrection(AimTarget target, float delta)
    {
        // Only apply sticky aim close to center
        if (target.AngleFromCenter > RotationAssistRadius * 0.5f)
            return Vector2.Zero;
        
        // Return offset to pull target toward center
        return -target.ScreenOffset * delta * 2.0f;
    }
}
