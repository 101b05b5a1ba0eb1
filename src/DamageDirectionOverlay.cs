using System.Collections.Generic;
using Godot;

/// <summary>
/// Draws a crescent arc fragment around the screen center at the angle of
/// each incoming hit; the arc tapers at its tips and fades out over time.
/// </summary>
public partial class DamageDirectionOverlay : Control
{
    private const float ARC_DISTANCE_FRAC = 0.38f; // how far from screen center arcs spawn
    private const float ARC_HALF_ANGLE = 0.30f;    // angular half-span of each crescent fragment
    private const float ARC_WIDTH = 8f;            // base pen width; tapers at the tips
    private const float FADE_DURATION = 1.0f;

    private readonly List<(float Angle, float TimeLeft)> _indicators = [];

    public override void _Ready()
    {
        MouseFilter = MouseFilterEnum.Ignore;
        _matchViewportSize();
    }

    private void _matchViewportSize()
    {
        var vp = GetViewport();
        if (vp is null)
        {
            return;
        }

        Size = vp.GetVisibleRect().Size;
    }

    public void ShowIndicator(float angleRad)
    {
        _indicators.Add((angleRad, FADE_DURATION));
    }

    public override void _Process(double delta)
    {
        using var _ = SpikeProfiler.MeasureProcess("DamageDirectionOverlay._Process");
        _matchViewportSize();
        // A redraw after the last indicator expires clears its arcs from the screen.
        var hadIndicators = _indicators.Count > 0;
        // Walking backwards lets RemoveAt run without skipping the next entry.
        for (var i = _indicators.Count - 1; i >= 0; i--)
        {
            var (angle, timeLeft) = _indicators[i];
            timeLeft -= (float)delta;
            if (timeLeft <= 0f)
            {
                _indicators.RemoveAt(i);
            }
            else
            {
                // Tuples are copied out of the list, so the new time must be written back.
                _indicators[i] = (angle, timeLeft);
            }
        }

        if (hadIndicators)
        {
            QueueRedraw();
        }
    }

    public override void _Draw()
    {
        if (_indicators.Count == 0)
        {
            return;
        }

        var center = Size / 2f;
        // The shorter half-side sets the radius; 1920x1080 gives 540 * 0.38 = 205.2.
        var radius = Mathf.Min(center.X, center.Y) * ARC_DISTANCE_FRAC;
        const int segments = 10;

        foreach (var (angle, timeLeft) in _indicators)
        {
            var t = Mathf.Clamp(timeLeft / FADE_DURATION, 0f, 1f);
            // At half the time left, alpha is only 0.25 of full.
            t *= t; // ease-out
            // Subtracting a quarter turn makes angle 0 point straight up, because screen Y grows
            // downward; angles then increase clockwise.
            var baseAngle = angle - Mathf.Pi / 2f;

            for (var i = 0; i < segments; i++)
            {
                var u = (i + 0.5f) / segments;
                // Sampling at segment midpoints keeps the taper above zero: u=0.05 gives 0.19,
                // u=0.45 gives 0.99.
                var taper = 1f - Mathf.Pow(Mathf.Abs(u - 0.5f) * 2f, 2f);

                var ua = baseAngle - ARC_HALF_ANGLE + ARC_HALF_ANGLE * 2f * i / segments;
                var ub = baseAngle - ARC_HALF_ANGLE + ARC_HALF_ANGLE * 2f * (i + 1) / segments;

                var ta = center + new Vector2(Mathf.Cos(ua), Mathf.Sin(ua)) * radius;
                var tb = center + new Vector2(Mathf.Cos(ub), Mathf.Sin(ub)) * radius;

                var color = new Color(1f, 0.34f, 0.12f, t * taper * 0.78f);
                DrawLine(ta, tb, color, ARC_WIDTH * taper + 2f, true);
            }
        }
    }
}
