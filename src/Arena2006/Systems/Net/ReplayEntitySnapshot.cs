namespace Arena2006.Systems.Net;

/// <summary>
/// One networked entity's serialized state at a tick.
/// </summary>
public class ReplayEntitySnapshot
{
    public int EntityId;
    public byte EntityType;
    public byte[] Data;
}
