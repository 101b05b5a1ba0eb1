using System.Collections.Generic;

namespace Arena2006.Systems.Replay;

public class ReplayHeader
{
    // A new header is in the current format: WriteHeader always writes StartTick, which
    // ReadHeader reads only from version 2 on.
    public ushort FormatVersion = ReplayFile.CurrentFormatVersion;
    public uint GameVersionHash;
    public long RecordingTimestamp;
    public int StartTick;
    public int DurationTicks;
    public ushort TickRate;
    public string MapName;
    public string MapPath;
    public int KeyframeInterval = ReplayFile.DefaultKeyframeInterval;
    public uint RandomSeed;
    public List<ReplayPlayerInfo> Players;
}
