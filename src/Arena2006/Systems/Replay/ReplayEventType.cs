namespace Arena2006.Systems.Replay;

/// <summary>
/// Stored as a byte in event frames, so the values are part of the file format.
/// </summary>
public enum ReplayEventType : byte
{
    PeerJoin = 1,
    PeerLeave = 2,
    MapChange = 3,
}
