// Stand-in for the Godot engine, not the real GodotSharp: the Godot.Collections arrays and dictionaries.
using System.Collections;
using System.Collections.Generic;

namespace Godot.Collections;

public sealed partial class Array : IEnumerable<Variant>
{
    private readonly List<Variant> _items = new();

    public int Count => _items.Count;

    public Variant this[int index]
    {
        get => _items[index];
        set => _items[index] = value;
    }

    public void Add(Variant item) => _items.Add(item);

    public IEnumerator<Variant> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed partial class Array<T> : IList<T>
{
    private readonly List<T> _items = new();

    public Array() { }

    public Array(IEnumerable<T> items) => _items.AddRange(items);

    public int Count => _items.Count;

    /// <summary>
    /// This is always false in this stub, whereas Godot's Array&lt;T&gt; reports true once
    /// MakeReadOnly has been called.
    /// </summary>
    public bool IsReadOnly => false;

    public T this[int index]
    {
        get => _items[index];
        set => _items[index] = value;
    }

    public void Add(T item) => _items.Add(item);

    public void Clear() => _items.Clear();

    public bool Contains(T item) => _items.Contains(item);

    public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

    public int IndexOf(T item) => _items.IndexOf(item);

    public void Insert(int index, T item) => _items.Insert(index, item);

    public bool Remove(T item) => _items.Remove(item);

    public void RemoveAt(int index) => _items.RemoveAt(index);

    public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public static implicit operator Variant(Array<T> from) => Variant.CreateFrom(from);
}

public sealed partial class Dictionary : IEnumerable<KeyValuePair<Variant, Variant>>
{
    private readonly System.Collections.Generic.Dictionary<object, KeyValuePair<Variant, Variant>> _items = new();

    public int Count => _items.Count;

    public Variant this[Variant key]
    {
        get => _items[key.Obj].Value;
        set => _items[key.Obj] = new(key, value);
    }

    public void Add(Variant key, Variant value) => _items.Add(key.Obj, new(key, value));

    public bool ContainsKey(Variant key) => key.Obj != null && _items.ContainsKey(key.Obj);

    public IEnumerator<KeyValuePair<Variant, Variant>> GetEnumerator() => _items.Values.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed partial class Dictionary<TKey, TValue> : IDictionary<TKey, TValue>
{
    private readonly System.Collections.Generic.Dictionary<TKey, TValue> _items = new();

    public TValue this[TKey key]
    {
        get => _items[key];
        set => _items[key] = value;
    }

    public ICollection<TKey> Keys => _items.Keys;

    public ICollection<TValue> Values => _items.Values;

    public int Count => _items.Count;

    /// <summary>
    /// This is always false in this stub, whereas Godot's typed Dictionary reports true once
    /// MakeReadOnly has been called.
    /// </summary>
    public bool IsReadOnly => false;

    public void Add(TKey key, TValue value) => _items.Add(key, value);

    public void Add(KeyValuePair<TKey, TValue> item) => _items.Add(item.Key, item.Value);

    public void Clear() => _items.Clear();

    public bool Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)_items).Contains(item);

    public bool ContainsKey(TKey key) => _items.ContainsKey(key);

    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)_items).CopyTo(array, arrayIndex);

    public bool Remove(TKey key) => _items.Remove(key);

    public bool Remove(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)_items).Remove(item);

    public bool TryGetValue(TKey key, out TValue value) => _items.TryGetValue(key, out value);

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public static implicit operator Variant(Dictionary<TKey, TValue> from) => Variant.CreateFrom(from);
}
