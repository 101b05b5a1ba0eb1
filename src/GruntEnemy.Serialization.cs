/*
 * Saves a GruntEnemy's state into Godot's script serialization info, which the Godot .NET bridge
 * uses to carry object state across an assembly reload. It writes the inspector settings (node
 * paths, color, squad, aim and perception tuning) and then the runtime fields: node references, AI
 * input, line-of-sight cache, target memory, corner-caution and accuracy timers, and editor debug
 * state. Each value is wrapped with Variant.From and keyed by the matching generated PropertyName.
 */
using Godot;

public partial class GruntEnemy : BaseEnemy, IAnimatable, IWeaponBearer, IDamageable, IProjectileOriginProvider
{
    protected override void SaveGodotObjectData(Godot.Bridge.GodotSerializationInfo info)
    {
        // The base call comes first so BaseEnemy stores its own fields before the grunt-specific
        // ones are added.
        base.SaveGodotObjectData(info);
        // Each key is the generated PropertyName entry for the field, so renaming a field also
        // renames its key.
        info.AddProperty(PropertyName.BodyMeshPath, Variant.From(BodyMeshPath));
        info.AddProperty(PropertyName.AnimationPlayerPath, Variant.From(AnimationPlayerPath));
        info.AddProperty(PropertyName.SkeletonPath, Variant.From(SkeletonPath));
        // SetGruntColor overwrites GruntColor with the jittered or survival-phase color during
        // _Ready, so this stores that per-instance result rather than the inspector default.
        info.AddProperty(PropertyName.GruntColor, Variant.From(GruntColor));
        info.AddProperty(PropertyName.SquadId, Variant.From(SquadId));
        // The tuning floats are stored as plain values. Their ranges are only enforced by the
        // inspector hints, such as 0 to 20 for AimInaccuracyDeg and 0 to 1 for the two
        // multipliers.
        info.AddProperty(PropertyName.AimInaccuracyDeg, Variant.From(AimInaccuracyDeg));
        info.AddProperty(PropertyName.FireRange, Variant.From(FireRange));
        info.AddProperty(PropertyName.AdsMinDistance, Variant.From(AdsMinDistance));
        info.AddProperty(PropertyName.LosCacheDuration, Variant.From(LosCacheDuration));
        info.AddProperty(PropertyName.LosMovementRefreshDistance, Variant.From(LosMovementRefreshDistance));
        info.AddProperty(PropertyName.NavigationRetargetDistance, Variant.From(NavigationRetargetDistance));
        info.AddProperty(PropertyName.ReactionTimeMin, Variant.From(ReactionTimeMin));
        info.AddProperty(PropertyName.ReactionTimeMax, Variant.From(ReactionTimeMax));
        info.AddProperty(PropertyName.ReacquireReactionTime, Variant.From(ReacquireReactionTime));
        info.AddProperty(PropertyName.LastKnownMemoryDuration, Variant.From(LastKnownMemoryDuration));
        info.AddProperty(PropertyName.LastKnownVelocityLeadTime, Variant.From(LastKnownVelocityLeadTime));
        info.AddProperty(PropertyName.LastKnownPrefireDuration, Variant.From(LastKnownPrefireDuration));
        info.AddProperty(PropertyName.CornerCautionMemoryDuration, Variant.From(CornerCautionMemoryDuration));
        info.AddProperty(PropertyName.CornerCautionDistance, Variant.From(CornerCautionDistance));
        info.AddProperty(PropertyName.CornerSlowDistance, Variant.From(CornerSlowDistance));
        info.AddProperty(PropertyName.CornerPauseDistance, Variant.From(CornerPauseDistance));
        info.AddProperty(PropertyName.CornerSlowSpeedMultiplier, Variant.From(CornerSlowSpeedMultiplier));
        info.AddProperty(PropertyName.CornerPeekDuration, Variant.From(CornerPeekDuration));
        info.AddProperty(PropertyName.CornerAimSettleTime, Variant.From(CornerAimSettleTime));
        info.AddProperty(PropertyName.MovementAccuracyPenaltyDeg, Variant.From(MovementAccuracyPenaltyDeg));
        info.AddProperty(PropertyName.TurnAccuracyPenaltyDeg, Variant.From(TurnAccuracyPenaltyDeg));
        info.AddProperty(PropertyName.StopAccuracyPenaltyDeg, Variant.From(StopAccuracyPenaltyDeg));
        info.AddProperty(PropertyName.AccuracySettleTime, Variant.From(AccuracySettleTime));
        info.AddProperty(PropertyName.StopAccuracySettleTime, Variant.From(StopAccuracySettleTime));
        info.AddProperty(PropertyName.TurnAccuracyThresholdDeg, Variant.From(TurnAccuracyThresholdDeg));
        info.AddProperty(PropertyName.SprintAccuracySpeedFraction, Variant.From(SprintAccuracySpeedFraction));
        // UseWeapons is the inspector flag that OnSpawnEnabledChanged copies into the weapon
        // controller when the grunt becomes spawn-enabled.
        info.AddProperty(PropertyName.UseWeapons, Variant.From(UseWeapons));
        // aim_pitch is read in degrees by DriveSpineLook every physics tick, so keeping it
        // preserves the spine tilt the pose is easing toward.
        info.AddProperty(PropertyName.aim_pitch, Variant.From(aim_pitch));
        // These are node and resource references, not copies of their contents. _bodyMaterial is
        // the per-instance duplicate made in InitializeBodyMaterial.
        info.AddProperty(PropertyName._mesh, Variant.From(_mesh));
        info.AddProperty(PropertyName._bodyMesh, Variant.From(_bodyMesh));
        info.AddProperty(PropertyName._bodyMaterial, Variant.From(_bodyMaterial));
        info.AddProperty(PropertyName._weaponInventory, Variant.From(_weaponInventory));
        info.AddProperty(PropertyName._weaponController, Variant.From(_weaponController));
        // The pending AI input is stored along with the last state applied, which
        // AreInputStatesEqual can compare field by field.
        info.AddProperty(PropertyName._aiInputState, Variant.From(_aiInputState));
        info.AddProperty(PropertyName._lastAppliedAiInputState, Variant.From(_lastAppliedAiInputState));
        info.AddProperty(PropertyName._aiFireSequence, Variant.From(_aiFireSequence));
        info.AddProperty(PropertyName._weaponAttachment, Variant.From(_weaponAttachment));
        info.AddProperty(PropertyName._attachedWeaponModel, Variant.From(_attachedWeaponModel));
        info.AddProperty(PropertyName._weaponView, Variant.From(_weaponView));
        info.AddProperty(PropertyName._voice, Variant.From(_voice));
        info.AddProperty(PropertyName._skeleton, Variant.From(_skeleton));
        // The bone simulator and the _ragdollActive flag belong together. StartRagdoll sets the
        // flag only for a local-player death.
        info.AddProperty(PropertyName._physicalBoneSimulator, Variant.From(_physicalBoneSimulator));
        info.AddProperty(PropertyName._wasReloading, Variant.From(_wasReloading));
        info.AddProperty(PropertyName._ragdollActive, Variant.From(_ragdollActive));
        info.AddProperty(PropertyName._aiDirector, Variant.From(_aiDirector));
        // _role is set by SetRole before the node enters the tree and decides the equipped weapon.
        info.AddProperty(PropertyName._role, Variant.From(_role));
        // The line-of-sight cache is stored as a unit: the validity flag, the result, the timer,
        // the target and both positions captured at check time. InvalidateLineOfSightCache clears
        // only the first three.
        info.AddProperty(PropertyName._losLostTimer, Variant.From(_losLostTimer));
        info.AddProperty(PropertyName._currentAimDirection, Variant.From(_currentAimDirection));
        info.AddProperty(PropertyName._hasAppliedAiInput, Variant.From(_hasAppliedAiInput));
        info.AddProperty(PropertyName._hasLosCache, Variant.From(_hasLosCache));
        info.AddProperty(PropertyName._cachedLosResult, Variant.From(_cachedLosResult));
        info.AddProperty(PropertyName._losCacheTimer, Variant.From(_losCacheTimer));
        info.AddProperty(PropertyName._losCacheTarget, Variant.From(_losCacheTarget));
        info.AddProperty(PropertyName._losCacheSelfPosition, Variant.From(_losCacheSelfPosition));
        info.AddProperty(PropertyName._losCacheTargetPosition, Variant.From(_losCacheTargetPosition));
        // These per-target engagement flags are cleared together by ResetTargetEngagementState
        // whenever voice setup runs.
        info.AddProperty(PropertyName._wasWithinEngageRange, Variant.From(_wasWithinEngageRange));
        info.AddProperty(PropertyName._hasSpokenFirstShotThisTarget, Variant.From(_hasSpokenFirstShotThisTarget));
        info.AddProperty(PropertyName._hasLosOnCurrentTarget, Variant.From(_hasLosOnCurrentTarget));
        info.AddProperty(PropertyName._hasEverSeenCurrentTarget, Variant.From(_hasEverSeenCurrentTarget));
        info.AddProperty(PropertyName._reactionTimeRemaining, Variant.From(_reactionTimeRemaining));
        info.AddProperty(PropertyName._aiElapsedTime, Variant.From(_aiElapsedTime));
        // Last-known player data is stored together: position, velocity, the timestamp it was
        // taken at, and confidence.
        info.AddProperty(PropertyName._hasLastKnownPlayerInfo, Variant.From(_hasLastKnownPlayerInfo));
        info.AddProperty(PropertyName._lastKnownPlayerPosition, Variant.From(_lastKnownPlayerPosition));
        info.AddProperty(PropertyName._lastKnownPlayerVelocity, Variant.From(_lastKnownPlayerVelocity));
        info.AddProperty(PropertyName._lastKnownPlayerTimestamp, Variant.From(_lastKnownPlayerTimestamp));
        info.AddProperty(PropertyName._lastKnownPlayerConfidence, Variant.From(_lastKnownPlayerConfidence));
        info.AddProperty(PropertyName._lastKnownPrefireTimer, Variant.From(_lastKnownPrefireTimer));
        // _lastCornerPeekPlayerTimestamp starts at -999, and ResetRuntimeState restores that
        // value. It works as a "no peek yet" marker well below any real timestamp.
        info.AddProperty(PropertyName._cornerPeekTimer, Variant.From(_cornerPeekTimer));
        info.AddProperty(PropertyName._cornerAimSettleTimer, Variant.From(_cornerAimSettleTimer));
        info.AddProperty(PropertyName._lastCornerPeekPlayerTimestamp, Variant.From(_lastCornerPeekPlayerTimestamp));
        // These accuracy timers are zeroed on respawn by ResetRuntimeState, together with the last
        // aim direction.
        info.AddProperty(PropertyName._movementAccuracyTimer, Variant.From(_movementAccuracyTimer));
        info.AddProperty(PropertyName._turnAccuracyTimer, Variant.From(_turnAccuracyTimer));
        info.AddProperty(PropertyName._stopAccuracyTimer, Variant.From(_stopAccuracyTimer));
        info.AddProperty(PropertyName._lastAimDirectionForAccuracy, Variant.From(_lastAimDirectionForAccuracy));
        // The debug sphere array grows by one slot per RegisterDebugSphere call. _editorGoingToB
        // sets the spheres' visibility in EditorPhysicsProcess and flips on each OnTargetAcquired.
        info.AddProperty(PropertyName._debugSpherePair, Variant.From(_debugSpherePair));
        info.AddProperty(PropertyName._editorGoingToB, Variant.From(_editorGoingToB));
        // _defaultUseWeapons holds the controller's UseWeapons captured in _Ready, so
        // OnRestorePacifyDefaults can put it back after pacify has forced it off.
        info.AddProperty(PropertyName._defaultUseWeapons, Variant.From(_defaultUseWeapons));
    }
}
