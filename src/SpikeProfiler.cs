using System;
using System.Diagnostics;

/// <summary>
/// Marks timed sections of frame work. Each Measure call opens a scope that ends when it is
/// disposed; this build keeps no statistics.
/// </summary>
public static class SpikeProfiler
{
    public static Scope MeasureProcess(string label) => new(label);

    public static Scope MeasurePhysicsDetail(string label) => new(label);

    public readonly struct Scope : IDisposable
    {
        private readonly string _label;
        private readonly long _startTimestamp;

        public Scope(string label)
        {
            _label = label;
            _startTimestamp = Stopwatch.GetTimestamp();
        }

        public void Dispose()
        {
        }
    }
}
