/*
 * Immutable value carrying one throw's equipment definition, sequence number, spawn position,
 * starting velocity and forward direction, fixed by the constructor.
 */
using Godot;

namespace Arena2006.Scripts.Equipment;

public readonly struct EquipmentThrowContext
{
    /// <summary>
    /// Stores every argument unchanged; nothing is validated or normalized here.
    /// </summary>
    public EquipmentThrowContext(
        EquipmentDefinition definition,
        int sequence,
        Vector3 spawnPosition,
        Vector3 initialVelocity,
        Vector3 forwardDirection)
    {
        Definition = definition;
        Sequence = sequence;
        SpawnPosition = spawnPosition;
        InitialVelocity = initialVelocity;
        ForwardDirection = forwardDirection;
    }

    public EquipmentDefinition Definition { get; }

    public int Sequence { get; }

    public Vector3 SpawnPosition { get; }

    public Vector3 InitialVelocity { get; }

    /// <summary>
    /// Kept separate from InitialVelocity and not derived from it.
    /// </summary>
    public Vector3 ForwardDirection { get; }
}
