// Stand-in for the Godot engine, not the real GodotSharp: GD (printing, loading, randomness), Engine,
// Time and OS.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Godot;

public static partial class GD
{
    private static readonly Random _random = new();

    public static void Print(string what) => Console.WriteLine(what);

    public static void PushError(string message) => Console.Error.WriteLine("ERROR: " + message);

    public static uint Randi() => (uint)_random.NextInt64(0, 1L << 32);

    public static double RandRange(double from, double to) => from + _random.NextDouble() * (to - from);

    public static int RandRange(int from, int to) => _random.Next(from, to + 1);

    public static T Load<T>(string path) where T : class
    {
        string file = ProjectSettings.GlobalizePath(path);
        if (!File.Exists(file))
        {
            PushError($"Resource file not found: {path} (expected type: {typeof(T).Name})");
            return null;
        }
        // No importer: a resource is known by its extension and carries only its path.
        Resource resource = Path.GetExtension(file) switch
        {
            ".gdshader" => new Shader(),
            ".ogg" or ".wav" or ".mp3" => new AudioStream(),
            _ => new Resource(),
        };
        resource.ResourcePath = path;
        return resource as T;
    }
}

public static partial class Engine
{
    internal static bool EditorHint;

    public static bool IsEditorHint() => EditorHint;
}

public static partial class Time
{
    private static readonly Stopwatch _clock = Stopwatch.StartNew();

    /// <summary>
    /// Counts from the first use of Time in this process, where Godot counts from the engine's
    /// start.
    /// </summary>
    public static ulong GetTicksMsec() => (ulong)_clock.ElapsedMilliseconds;
}

public static partial class OS
{
    /// <summary>
    /// Once set, this replaces the real command line; otherwise only "--" starts the user
    /// arguments, while Godot also takes "++".
    /// </summary>
    internal static string[] UserArgs;

    // User arguments are the ones after "--" on the command line.
    public static string[] GetCmdlineUserArgs()
        => UserArgs ?? Environment.GetCommandLineArgs().SkipWhile(a => a != "--").Skip(1).ToArray();
}

public static partial class ProjectSettings
{
    internal static string ResourceRoot = FindProjectRoot();
    internal static string UserRoot = Path.Combine(Path.GetTempPath(), "arena2006-user");

    // res:// is the project's root (the folder holding Arena2006.csproj); user:// a writable folder.
    public static string GlobalizePath(string path)
    {
        if (path.StartsWith("res://"))
            return Path.Combine(ResourceRoot, path["res://".Length..]);
        if (path.StartsWith("user://"))
        {
            Directory.CreateDirectory(UserRoot);
            return Path.Combine(UserRoot, path["user://".Length..]);
        }
        return path;
    }

    private static string FindProjectRoot()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            if (File.Exists(Path.Combine(dir.FullName, "Arena2006.csproj")))
                return dir.FullName;
        }
        return Directory.GetCurrentDirectory();
    }
}
