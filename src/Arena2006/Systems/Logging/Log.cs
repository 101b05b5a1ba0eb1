/*
 * Builds structured log lines and prints them with GD.Print. Game always logs at Info, while Net
 * and UI take a level, and all three pass to Write. Write puts a WARN or ERROR prefix only on
 * those two levels. Debug is not filtered out and prints bare like Info. UI lines carry no fields.
 */
using System;
using System.Globalization;
using System.Text;
using Godot;

namespace Arena2006.Systems.Logging;

/// <summary>
/// Structured log: each call prints one line `event key=value ...`, prefixed with WARN or ERROR
/// for those levels.
/// </summary>
public static class Log
{
    public static void Game(string eventName, params (string Key, object Value)[] fields)
    {
        Write(LogLevel.Info, eventName, fields);
    }

    public static void Net(LogLevel level, string eventName, params (string Key, object Value)[] fields)
    {
        Write(level, eventName, fields);
    }

    public static void UI(LogLevel level, string eventName)
    {
        Write(level, eventName, Array.Empty<(string Key, object Value)>());
    }

    private static void Write(LogLevel level, string eventName, (string Key, object Value)[] fields)
    {
        var line = new StringBuilder();
        if (level >= LogLevel.Warn)
            line.Append(level == LogLevel.Warn ? "WARN " : "ERROR ");

        line.Append(eventName);
        foreach (var (key, value) in fields)
            line.Append(' ').Append(key).Append('=').Append(Convert.ToString(value, CultureInfo.InvariantCulture));

        GD.Print(line.ToString());
    }
}
