namespace Arena2006.Systems.Replay;

/// <summary>
/// Where the checkpoint of a tick starts in the replay file.
/// </summary>
public class ReplayKeyframeEntry
{
    public int Tick;
    public long FileOffset;
}
