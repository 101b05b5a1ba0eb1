/*
 * Keeps one always-running node that passes every input event to InputDeviceTracker. While the
 * tracker says controller input should be ignored, it swallows joypad events and releases the
 * listed actions so none stays held. The same release runs when the window loses focus.
 */
using Godot;
using Arena2006.Systems.Logging;

[GlobalClass]
public partial class ControllerInputManager : Node
{
    public static ControllerInputManager Instance { get; private set; }

    /// <summary>
    /// Actions released in bulk; ReleaseControllerActions skips any name missing from the InputMap,
    /// so the list may name actions a project lacks.
    /// </summary>
    private static readonly string[] ControllerBackedActions =
    {
        "ui_accept",
        "ui_cancel",
        "ui_left",
        "ui_right",
        "ui_up",
        "ui_down",
        "jump",
        "pause",
        "fire",
        "weapon_toggle",
        "sprint",
        "crouch",
        "scoreboard",
        "aim",
        "drop_weapon",
        "controller_interact_reload",
        "use_equipment",
        "equipment_toggle",
        "reload",
        "look_left",
        "look_right",
        "look_up",
        "look_down",
        "move_left",
        "move_right",
        "move_forward",
        "move_backward"
    };

    public bool ShouldProcessControllerInput => InputDeviceTracker.ShouldProcessControllerInput;
    public bool ShouldProcessGameplayInput => !GameplayInputGate.IsBlocked;
    public bool IsControllerActive => InputDeviceTracker.IsController;
    public string ControllerKind => InputDeviceTracker.CurrentControllerType.ToString();

    public bool should_process_controller_input() => ShouldProcessControllerInput;
    public bool should_process_gameplay_input() => ShouldProcessGameplayInput;
    public bool is_controller_active() => IsControllerActive;

    public override void _EnterTree()
    {
        // A second instance frees itself and leaves the first one registered.
        if (Instance != null && Instance != this)
        {
            Log.UI(LogLevel.Warn, "controller_input_manager_duplicate");
            QueueFree();
            return;
        }

        Instance = this;
        // Always mode keeps _Input and focus notifications running while the scene tree is paused.
        ProcessMode = ProcessModeEnum.Always;
    }

    public override void _ExitTree()
    {
        // Only the registered instance clears Instance, so a freed duplicate leaving the tree does
        // not unset it.
        if (Instance == this)
            Instance = null;
    }

    public override void _Input(InputEvent @event)
    {
        // The tracker updates first, so a joypad event past the deadzone has already made
        // Controller the current device before the focus check below.
        InputDeviceTracker.ProcessInputEvent(@event);

        if (!ShouldProcessControllerInput && IsControllerEvent(@event))
        {
            ReleaseControllerActions();
            GetViewport().SetInputAsHandled();
        }
    }

    public override void _Notification(int what)
    {
        if (what == NotificationWMWindowFocusOut)
            ReleaseControllerActions();
    }

    public void ReleaseControllerActions()
    {
        foreach (var action in ControllerBackedActions)
        {
            if (InputMap.HasAction(action))
                Input.ActionRelease(action);
        }
    }

    private static bool IsControllerEvent(InputEvent @event)
    {
        return @event is InputEventJoypadButton || @event is InputEventJoypadMotion;
    }
}
