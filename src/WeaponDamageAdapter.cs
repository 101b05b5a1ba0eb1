/*
 * Applies weapon damage to the node a hit struck by walking from the collider up to the nearest
 * node that implements IDamageable or exposes an apply_damage method. Players and enemies first
 * get their ragdoll impulse recorded. Damage then goes through the interface when the target has
 * it, or through a dynamic Godot Call otherwise. Both paths skip targets that are already dead and
 * report whether this hit killed. Profiler scopes wrap each stage.
 */
using Godot;

/// <summary>
/// Small adapter so pellet scoring can work with external enemy/player entities.
/// Supports both interface-based targets and Variant-call fallback.
/// </summary>
public static class WeaponDamageAdapter
{
	/// <summary>
	/// The collider itself plus at most four ancestors are checked: loop depths 0 to 3 reach the
	/// parent through the great-great-grandparent.
	/// </summary>
	private const int MaxParentLookupDepth = 4;
	private static bool CombatDebugLogsEnabled => CmdLineArgsManager.IsCombatDebugLoggingEnabled();

	/// <summary>
	/// Resolve a damage target from the direct collider or one of its ancestors.
	/// Remote player presentation often hits child colliders, but the body node owns
	/// apply_damage.
	/// </summary>
	public static Node GetDamageTarget(Node collider)
	{
		return ResolveDamageTarget(collider);
	}

	public static bool TryApplyDamage(
		Node collider,
		int amount,
		long instigatorPeerId,
		WeaponType weaponType,
		out bool wasKill,
		Vector3 hitDirection = default)
	{
		// The out value is set before any early return, so rejected hits (null collider, zero or
		// negative amount, no target) report no kill.
		wasKill = false;
		if (collider == null || amount <= 0)
			return false;

		var target = ResolveDamageTarget(collider);
		if (target == null)
			return false;

		if (target is PlayerCharacter targetPlayer)
		{
			var preDamageScope = SpikeProfiler.MeasurePhysicsDetail("WeaponDamageAdapter.Player.PreDamage");
			try
			{
				// Direction and impulse are stored before damage is applied, so they are already
				// in place if this hit kills.
				targetPlayer.LastHitDirection = hitDirection;
				targetPlayer.RecordRagdollImpulse(hitDirection, amount);
			}
			finally
			{
				preDamageScope.Dispose();
			}
			if (CombatDebugLogsEnabled)
			{
				GD.Print($"[BulletDbg] Damage pre target={targetPlayer.Name} authority={targetPlayer.GetMultiplayerAuthority()} amount={amount} weapon={weaponType} instigator={instigatorPeerId} health={targetPlayer.get_health()} armor={targetPlayer.get_armor()} dead={targetPlayer.IsDead}");
			}
		}
		else if (target is BaseEnemy enemy)
		{
			var preDamageScope = SpikeProfiler.MeasurePhysicsDetail("WeaponDamageAdapter.BaseEnemy.RecordRagdollImpulse");
			try
			{
				enemy.RecordRagdollImpulse(hitDirection, amount);
			}
			finally
			{
				preDamageScope.Dispose();
			}
		}

		if (target is IDamageable damageable)
		{
			// The check before damage and the re-read after it make wasKill true only for a
			// live-to-dead change, so hitting a corpse never counts as a second kill.
			if (damageable.IsDead)
				return false;

			var applyDamageScope = SpikeProfiler.MeasurePhysicsDetail($"WeaponDamageAdapter.ApplyDamage.{target.GetType().Name}");
			try
			{
				damageable.ApplyDamage(amount, instigatorPeerId, weaponType);
			}
			finally
			{
				applyDamageScope.Dispose();
			}
			wasKill = damageable.IsDead;
			if (CombatDebugLogsEnabled && target is PlayerCharacter postDamagePlayer)
			{
				GD.Print($"[BulletDbg] Damage post target={postDamagePlayer.Name} authority={postDamagePlayer.GetMultiplayerAuthority()} amount={amount} weapon={weaponType} instigator={instigatorPeerId} health={postDamagePlayer.get_health()} armor={postDamagePlayer.get_armor()} dead={postDamagePlayer.IsDead} wasKill={wasKill}");
			}
			return true;
		}

		if (!target.HasMethod("apply_damage"))
			return false;

		if (ReadDeadState(target))
			return false;

		// The enum is passed as its integer value because the call goes through Variant arguments.
		target.Call("apply_damage", amount, instigatorPeerId, (int)weaponType);
		wasKill = ReadDeadState(target);
		return true;
	}

	private static Node ResolveDamageTarget(Node collider)
	{
		if (collider == null)
			return null;

		if (IsDamageTarget(collider))
			return collider;

		var parent = collider.GetParent();
		// The loop stops early at the scene root, where GetParent returns null.
		for (var depth = 0; parent != null && depth < MaxParentLookupDepth; depth++)
		{
			if (IsDamageTarget(parent))
				return parent;

			parent = parent.GetParent();
		}

		return null;
	}

	private static bool IsDamageTarget(Node node)
	{
		return node is IDamageable || node.HasMethod("apply_damage");
	}

	private static bool ReadDeadState(Node node)
	{
		if (node == null)
			return false;

		if (node is IDamageable damageable)
			return damageable.IsDead;

		if (node.HasMethod("is_dead"))
		{
			var deadResult = node.Call("is_dead");
			// Only a Bool result is trusted; a missing method or any other return type reads as
			// alive.
			if (deadResult.VariantType == Variant.Type.Bool)
				return deadResult.AsBool();
		}

		return false;
	}
}
