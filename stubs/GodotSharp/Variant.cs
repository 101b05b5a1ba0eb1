// Stand-in for the Godot engine, not the real GodotSharp: Variant, a tagged box of an engine value.
using System;

namespace Godot;

public readonly partial struct Variant
{
    /// <summary>
    /// Godot's Variant.Type has more members, such as Vector2I, Transform2D, Aabb, Signal and the
    /// other packed arrays; only these are declared, each with Godot's number.
    /// </summary>
    public enum Type
    {
        Nil = 0,
        Bool = 1,
        Int = 2,
        Float = 3,
        String = 4,
        Vector2 = 5,
        Rect2 = 7,
        Vector3 = 9,
        Quaternion = 15,
        Basis = 17,
        Transform3D = 18,
        Color = 20,
        StringName = 21,
        NodePath = 22,
        Rid = 23,
        Object = 24,
        Callable = 25,
        Dictionary = 27,
        Array = 28,
        PackedByteArray = 29,
    }

    private readonly object _value;

    private Variant(object value) => _value = value;

    public Type VariantType => _value switch
    {
        null => Type.Nil,
        bool => Type.Bool,
        int or long or uint or ulong or short or ushort or byte or sbyte or Enum => Type.Int,
        float or double => Type.Float,
        string => Type.String,
        Vector2 => Type.Vector2,
        Rect2 => Type.Rect2,
        Vector3 => Type.Vector3,
        Quaternion => Type.Quaternion,
        Basis => Type.Basis,
        Transform3D => Type.Transform3D,
        Color => Type.Color,
        StringName => Type.StringName,
        NodePath => Type.NodePath,
        Rid => Type.Rid,
        GodotObject => Type.Object,
        Callable => Type.Callable,
        Collections.Dictionary => Type.Dictionary,
        Collections.Array => Type.Array,
        byte[] => Type.PackedByteArray,
        _ => Type.Object,
    };

    internal object Obj => _value;

    internal static Variant CreateFrom(object value) => value is Variant v ? v : new Variant(value);

    public static Variant From<T>(in T from) => CreateFrom(from);

    public T As<T>() => (T)ConvertTo(typeof(T));

    internal object ConvertTo(System.Type target)
    {
        if (_value == null)
            return target.IsValueType ? Activator.CreateInstance(target) : null;
        if (target == typeof(Variant))
            return this;
        if (target.IsInstanceOfType(_value))
            return _value;
        if (target.IsEnum)
            return Enum.ToObject(target, Convert.ToInt64(_value));
        if (_value is Enum e)
            return Convert.ChangeType(Convert.ToInt64(e), target);
        if (target == typeof(string) || target == typeof(StringName) || target == typeof(NodePath))
        {
            string text = _value.ToString();
            return target == typeof(string) ? text : target == typeof(StringName) ? new StringName(text) : new NodePath(text);
        }
        // A float read as an int goes through Convert.ChangeType, which rounds to nearest with
        // ties to even (2.7 gives 3), whereas Godot truncates (2).
        return Convert.ChangeType(_value, target);
    }

    public bool AsBool() => As<bool>();

    public int AsInt32() => As<int>();

    public double AsDouble() => As<double>();

    public string AsString() => _value?.ToString() ?? string.Empty;

    public Color AsColor() => As<Color>();

    public GodotObject AsGodotObject() => _value as GodotObject;

    public byte[] AsByteArray() => _value as byte[];

    public override string ToString() => AsString();

    public static explicit operator int(Variant from) => from.AsInt32();

    public static implicit operator Variant(bool from) => new(from);

    public static implicit operator Variant(int from) => new(from);

    public static implicit operator Variant(long from) => new(from);

    public static implicit operator Variant(float from) => new(from);

    public static implicit operator Variant(double from) => new(from);

    public static implicit operator Variant(string from) => new(from);

    public static implicit operator Variant(StringName from) => new(from);

    public static implicit operator Variant(NodePath from) => new(from);

    public static implicit operator Variant(Vector2 from) => new(from);

    public static implicit operator Variant(Vector3 from) => new(from);

    public static implicit operator Variant(Quaternion from) => new(from);

    public static implicit operator Variant(Color from) => new(from);

    public static implicit operator Variant(byte[] from) => new(from);

    public static implicit operator Variant(GodotObject from) => new(from);

    public static implicit operator Variant(Collections.Array from) => new(from);

    public static implicit operator Variant(Collections.Dictionary from) => new(from);
}
