// Stand-in for the Godot engine, not the real GodotSharp: float/int math helpers.
using System;

namespace Godot;

public static partial class Mathf
{
    public const float Pi = MathF.PI;
    public const float Tau = 2f * MathF.PI;
    public const float Inf = float.PositiveInfinity;
    public const float Epsilon = 1e-6f;

    public static float Abs(float s) => MathF.Abs(s);
    public static int Abs(int s) => Math.Abs(s);
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static float Min(float a, float b) => a < b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;

    public static float Cos(float s) => MathF.Cos(s);
    public static float Sin(float s) => MathF.Sin(s);
    public static float Tan(float s) => MathF.Tan(s);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Acos(float s) => MathF.Acos(s);
    public static float Sqrt(float s) => MathF.Sqrt(s);
    public static float Pow(float x, float y) => MathF.Pow(x, y);

    public static float DegToRad(float deg) => deg * (Pi / 180f);
    public static float RadToDeg(float rad) => rad * (180f / Pi);
    public static float Lerp(float from, float to, float weight) => from + (to - from) * weight;

    public static float Wrap(float value, float min, float max)
    {
        float range = max - min;
        if (range == 0f)
        {
            return min;
        }
        float r = (value - min) % range;
        if (r < 0f)
        {
            r += range;
        }
        return min + r;
    }

    public static bool IsEqualApprox(float a, float b)
    {
        if (a == b)
        {
            return true;
        }
        // The tolerance here is 1e-5 times |a|, and never less than 1e-5, which is ten times
        // Godot's, since Godot scales its Epsilon of 1e-6 the same way.
        float tolerance = 1e-5f * MathF.Max(1f, MathF.Abs(a));
        return MathF.Abs(a - b) < tolerance;
    }
}
