// The start. It does the engine's part and no more: it creates the scene tree, adds the autoloads,
// builds the arena as its scene would, starts a survival round and runs 30 s of game time at 60 fps.
// What happens is done by the game's classes; their log lines are the output, each prefixed with
// the game time at which it was printed.
using System;
using System.IO;
using System.Text;
using Godot;

const double FrameSeconds = 1.0 / 60;
const int Frames = 30 * 60;

var clock = new GameClockWriter(Console.Out);
Console.SetOut(clock);

var tree = EngineHost.CreateTree(new Vector2(1920, 1080));

// Autoloads.
var survival = new SurvivalMode();
tree.Root.AddChild(new NetworkController { Name = "NetworkController" });
tree.Root.AddChild(new GameModeManager { Name = "GameModeManager", ActiveMode = survival });
tree.Root.AddChild(new InputSettings { Name = "InputSettings" });
tree.Root.AddChild(new ControllerInputManager { Name = "ControllerInputManager" });

// The arena scene.
var arena = new Node3D { Name = "Arena" };
var player = new PlayerCharacter { Name = "Player" };
player.AddChild(new Camera3D { Name = "Camera3D", Position = new Vector3(0, 1.6f, 0) });
arena.AddChild(player);
for (int i = 0; i < 6; i++)
    arena.AddChild(ArenaScenes.Grunt($"Grunt{i + 1}", new Vector3(-10 + 4 * i, 0, -30)));
var spawns = new Node3D { Name = "SurvivalEnemySpawns" };
var spawnPositions = new[] { new Vector3(-20, 0, -20), new Vector3(20, 0, -20), new Vector3(-20, 0, 20), new Vector3(20, 0, 20) };
for (int i = 0; i < spawnPositions.Length; i++)
    spawns.AddChild(new Node3D { Name = $"Spawn{i + 1}", Position = spawnPositions[i] });
arena.AddChild(spawns);
arena.AddChild(new AIDirector { Name = "AIDirector" });
arena.AddChild(new SurvivalEnemySpawner { Name = "SurvivalEnemySpawner" });
arena.AddChild(new DamageDirectionOverlay { Name = "DamageDirectionOverlay" });
tree.CurrentScene = arena;
tree.Root.AddChild(arena);

// The round starts at wave 1.
survival.CurrentWave = 1;
survival.IsRoundActive = true;

for (int frame = 1; frame <= Frames; frame++)
{
    clock.Seconds = frame * FrameSeconds;
    tree.Step(FrameSeconds);
}
return 0;

// The host's console: each line the game prints is prefixed with the game time.
sealed class GameClockWriter(TextWriter inner) : TextWriter
{
    public double Seconds { get; set; }

    public override Encoding Encoding => inner.Encoding;

    public override void Write(char value) => inner.Write(value);

    public override void WriteLine(string value) => inner.WriteLine($"[{Seconds,6:F2} s] {value}");
}
