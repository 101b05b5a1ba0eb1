/*
 * One recorded player, listed in ReplayHeader.Players with peer and team.
 */
namespace Arena2006.Systems.Replay;

public class ReplayPlayerInfo
{
    public int PeerId;
    public string Name;
    public int TeamId;
}
