using System.Collections.Generic;
using Godot;

/// <summary>
/// Autoload that holds the running game mode and each peer's team.
/// </summary>
public partial class GameModeManager : Node
{
    public static GameModeManager Instance { get; private set; }

    public GameMode ActiveMode { get; set; }

    private readonly Dictionary<int, int> _teamsByPeer = new();

    public override void _EnterTree()
    {
        Instance = this;
    }

    public override void _ExitTree()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// Returns the peer's team, or -1 when it has none.
    /// </summary>
    public int GetTeamForPlayer(int peerId)
    {
        return _teamsByPeer.TryGetValue(peerId, out int team) ? team : -1;
    }

    public void SetTeamForPlayer(int peerId, int team)
    {
        _teamsByPeer[peerId] = team;
    }
}
