// Stand-in for the Godot engine, not the real GodotSharp: host hooks, the engine's own side. Only the
// start (examples/Arena) and the tests call these; the game's scripts never do.
using System.Collections.Generic;

namespace Godot;

public static class EngineHost
{
    // Host hook: the engine starts the game (not the editor) with a SceneTree whose root window has
    // the given size.
    public static SceneTree CreateTree(Vector2 windowSize)
    {
        Engine.EditorHint = false;
        return new(windowSize);
    }

    // Host hook: one frame of the main loop (physics, process, tweens, deferred calls, drawing, frees).
    public static void Step(this SceneTree tree, double delta) => tree.Step(delta);

    // Host hook: the OS delivers an input event to the root window.
    public static void PushInput(this SceneTree tree, InputEvent @event) => tree.Root.PushInput(@event);

    // Host hook: the window gains or loses focus; nodes get the focus notification.
    public static void SetWindowFocus(this SceneTree tree, bool focused)
    {
        DisplayServer.Focused = focused;
        tree.Root.PropagateNotification((int)(focused ? Node.NotificationWMWindowFocusIn : Node.NotificationWMWindowFocusOut));
    }

    // Host hook: a joypad is connected with the given name.
    public static void ConnectJoypad(int device, string name) => Input.JoyNames[device] = name;

    // Host hook: the editor opens a scene (running [Tool] scripts) or the game runs.
    public static void SetEditedSceneRoot(this SceneTree tree, Node root)
    {
        tree.EditedSceneRoot = root;
        Engine.EditorHint = root != null;
    }

    // Host hook: this peer's multiplayer id (1 is the server).
    public static void SetMultiplayerPeerId(this SceneTree tree, int id) => tree.Multiplayer.UniqueId = id;

    // Host hook: the user arguments after "--" on the engine's command line.
    public static void SetUserArgs(params string[] args) => OS.UserArgs = args;

    // Host hook: what the stand-in renderer was last asked to draw for this item.
    public static IReadOnlyList<DrawnLine> GetDrawnLines(this CanvasItem item) => item.DrawnLines.ToArray();

    // Host hook: the save step of a script reload; returns what the object wrote.
    public static IReadOnlyDictionary<string, Variant> SaveScriptState(GodotObject target)
    {
        var info = new Bridge.GodotSerializationInfo();
        target.SaveGodotObjectData(info);
        return info.Properties;
    }
}
