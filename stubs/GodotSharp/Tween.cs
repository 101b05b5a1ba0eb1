// Stand-in for the Godot engine, not the real GodotSharp: Tween, its tweeners, and Callable.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot;

public readonly partial struct Callable
{
    private readonly Delegate _delegate;

    private Callable(Delegate @delegate) => _delegate = @delegate;

    public static Callable From(Action action) => new(action);

    public static Callable From<T0>(Action<T0> action) => new(action);

    public Variant Call(params Variant[] args)
    {
        var parameters = _delegate.Method.GetParameters();
        var values = new object[parameters.Length];
        for (int i = 0; i < values.Length; i++)
            values[i] = args[i].ConvertTo(parameters[i].ParameterType);
        return Variant.CreateFrom(_delegate.DynamicInvoke(values));
    }
}

public abstract partial class Tweener : RefCounted
{
    internal double Delay;
    internal double Duration;
    internal double Start;

    internal abstract void Begin();

    internal abstract void Apply(float weight);

    internal static Variant Interpolate(Variant from, Variant to, float weight)
    {
        if (weight >= 1f)
            return to;
        return (from.Obj, to.Obj) switch
        {
            (Quaternion a, Quaternion b) => a.Slerp(b, weight),
            (Vector3 a, Vector3 b) => a + (b - a) * weight,
            (Vector2 a, Vector2 b) => a + (b - a) * weight,
            (Color a, Color b) => new Color(a.R + (b.R - a.R) * weight, a.G + (b.G - a.G) * weight, a.B + (b.B - a.B) * weight, a.A + (b.A - a.A) * weight),
            (float or double or int, float or double or int) => from.AsDouble() + (to.AsDouble() - from.AsDouble()) * weight,
            _ => from,
        };
    }
}

public partial class PropertyTweener : Tweener
{
    private readonly GodotObject _target;
    private readonly NodePath _property;
    private readonly Variant _final;
    private Variant _initial;

    internal PropertyTweener(GodotObject target, NodePath property, Variant final, double duration)
    {
        _target = target;
        _property = property;
        _final = final;
        Duration = duration;
    }

    /// <summary>
    /// Godot's PropertyTweener also has SetTrans, SetEase, From and AsRelative, among others; this
    /// stub offers only SetDelay, so property tweens here have no easing.
    /// </summary>
    public PropertyTweener SetDelay(double delay)
    {
        Delay = delay;
        return this;
    }

    internal override void Begin() => _initial = _target.Get((string)_property);

    internal override void Apply(float weight)
    {
        if (GodotObject.IsInstanceValid(_target))
            _target.Set((string)_property, Interpolate(_initial, _final, weight));
    }
}

public partial class MethodTweener : Tweener
{
    private readonly Callable _method;
    private readonly Variant _from;
    private readonly Variant _to;

    internal MethodTweener(Callable method, Variant from, Variant to, double duration)
    {
        _method = method;
        _from = from;
        _to = to;
        Duration = duration;
    }

    // Easing is linear in the stand-in; transition and ease types are accepted as given.
    public MethodTweener SetTrans(Tween.TransitionType trans) => this;

    public MethodTweener SetEase(Tween.EaseType ease) => this;

    public MethodTweener SetDelay(double delay)
    {
        Delay = delay;
        return this;
    }

    internal override void Begin() { }

    internal override void Apply(float weight) => _method.Call(Interpolate(_from, _to, weight));
}

public partial class Tween : RefCounted
{
    /// <summary>
    /// Godot's TransitionType has more members, such as Quad, Cubic and Elastic; only these three
    /// are declared, each with Godot's number.
    /// </summary>
    public enum TransitionType
    {
        Linear = 0,
        Sine = 1,
        Back = 10,
    }

    /// <summary>
    /// Godot also has OutIn (3), which this stub does not declare.
    /// </summary>
    public enum EaseType
    {
        In = 0,
        Out = 1,
        InOut = 2,
    }

    private readonly Node _bound;
    private readonly List<Tweener> _tweeners = new();
    private readonly HashSet<Tweener> _started = new();
    private bool _parallel;
    private double _elapsed;

    internal Tween(Node bound) => _bound = bound;

    public Tween SetParallel(bool parallel = true)
    {
        _parallel = parallel;
        return this;
    }

    public PropertyTweener TweenProperty(GodotObject @object, NodePath property, Variant finalVal, double duration)
        => Append(new PropertyTweener(@object, property, finalVal, duration));

    public MethodTweener TweenMethod(Callable method, Variant from, Variant to, double duration)
        => Append(new MethodTweener(method, from, to, duration));

    private T Append<T>(T tweener) where T : Tweener
    {
        var previous = _tweeners.LastOrDefault();
        // Sequential tweeners start when the one before ends; parallel ones start together.
        tweener.Start = previous == null ? 0 : _parallel ? previous.Start : previous.Start + previous.Delay + previous.Duration;
        _tweeners.Add(tweener);
        return tweener;
    }

    // Advances the tween by one frame; false once every tweener has finished.
    internal bool Step(double delta)
    {
        if (!GodotObject.IsInstanceValid(_bound))
            return false;
        _elapsed += delta;
        bool running = false;
        foreach (var tweener in _tweeners)
        {
            double begin = tweener.Start + tweener.Delay;
            if (_elapsed < begin)
            {
                running = true;
                continue;
            }
            if (_started.Add(tweener))
                tweener.Begin();
            double t = tweener.Duration <= 0 ? 1 : Math.Min(1, (_elapsed - begin) / tweener.Duration);
            tweener.Apply((float)t);
            running |= t < 1;
        }
        return running;
    }
}
