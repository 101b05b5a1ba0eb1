using Godot;

/// <summary>
/// Autoload at /root/NetworkController.
/// </summary>
public partial class NetworkController : Node
{
    public bool IsServer => Multiplayer.IsServer();
}
