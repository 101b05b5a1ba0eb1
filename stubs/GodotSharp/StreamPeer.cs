// Stand-in for the Godot engine, not the real GodotSharp: StreamPeer (typed reads and writes over a byte
// stream, little-endian unless BigEndian) and StreamPeerBuffer (the stream over an in-memory buffer).
using System;
using System.Collections.Generic;

namespace Godot;

public abstract partial class StreamPeer : RefCounted
{
    public bool BigEndian { get; set; }

    // What each kind of peer supplies: write all the bytes; read up to count bytes (fewer at the end).
    private protected abstract void Write(byte[] bytes);

    private protected abstract byte[] Read(int count);

    private protected abstract int Available();

    public Error PutData(byte[] data)
    {
        Write(data ?? System.Array.Empty<byte>());
        return Error.Ok;
    }

    public void Put8(sbyte value) => Write(new[] { (byte)value });

    public void PutU8(byte value) => Write(new[] { value });

    public void PutU16(ushort value) => PutOrdered(BitConverter.GetBytes(value));

    public void PutU32(uint value) => PutOrdered(BitConverter.GetBytes(value));

    public void Put64(long value) => PutOrdered(BitConverter.GetBytes(value));

    public void PutFloat(float value) => PutOrdered(BitConverter.GetBytes(value));

    public sbyte Get8() => (sbyte)GetOrdered(1)[0];

    public byte GetU8() => GetOrdered(1)[0];

    public ushort GetU16() => BitConverter.ToUInt16(GetOrdered(2));

    public uint GetU32() => BitConverter.ToUInt32(GetOrdered(4));

    public float GetFloat() => BitConverter.ToSingle(GetOrdered(4));

    // [error code, bytes]: Failed with the bytes that were there when fewer than asked remain.
    public Collections.Array GetData(int bytes)
    {
        byte[] data = Read(bytes);
        return new Collections.Array { (int)(data.Length == bytes ? Error.Ok : Error.Failed), data };
    }

    public int GetAvailableBytes() => Available();

    private void PutOrdered(byte[] bytes)
    {
        if (BigEndian == BitConverter.IsLittleEndian)
            System.Array.Reverse(bytes);
        Write(bytes);
    }

    // A read past the end gives zeros for the missing bytes.
    private byte[] GetOrdered(int size)
    {
        byte[] bytes = Read(size);
        System.Array.Resize(ref bytes, size);
        if (BigEndian == BitConverter.IsLittleEndian)
            System.Array.Reverse(bytes);
        return bytes;
    }
}

public partial class StreamPeerBuffer : StreamPeer
{
    private List<byte> _data = new();
    private int _position;

    // A copy of the whole buffer; setting it replaces the data and goes back to the start.
    public byte[] DataArray
    {
        get => _data.ToArray();
        set
        {
            _data = new List<byte>(value ?? System.Array.Empty<byte>());
            _position = 0;
        }
    }

    public void Clear()
    {
        _data.Clear();
        _position = 0;
    }

    // Writes overwrite the bytes at the position and extend the buffer past its end.
    private protected override void Write(byte[] bytes)
    {
        foreach (byte b in bytes)
        {
            if (_position < _data.Count)
                _data[_position] = b;
            else
                _data.Add(b);
            _position++;
        }
    }

    private protected override byte[] Read(int count)
    {
        int n = Math.Clamp(count, 0, Available());
        byte[] bytes = _data.GetRange(_position, n).ToArray();
        _position += n;
        return bytes;
    }

    private protected override int Available() => _data.Count - _position;
}
