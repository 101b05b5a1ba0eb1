/*
 * Ordered severities; Log.Write prefixes only the levels at or above Warn.
 */
namespace Arena2006.Systems.Logging;

public enum LogLevel
{
    Debug,
    Info,
    Warn,
    Error,
}
