// Stand-in for the Godot engine, not the real GodotSharp: FileAccess on real files (user:// and res://
// through ProjectSettings.GlobalizePath), little-endian.
using System;
using System.IO;

namespace Godot;

public partial class FileAccess : RefCounted
{
    public enum ModeFlags
    {
        Read = 1,
        Write = 2,
        ReadWrite = 3,
        WriteRead = 7,
    }

    private FileStream _stream;

    // Null when the file can't be opened.
    public static FileAccess Open(string path, ModeFlags flags)
    {
        string file = ProjectSettings.GlobalizePath(path);
        bool existing = flags == ModeFlags.Read || flags == ModeFlags.ReadWrite;
        if (existing && !File.Exists(file))
            return null;
        var access = flags switch
        {
            ModeFlags.Read => System.IO.FileAccess.Read,
            ModeFlags.Write => System.IO.FileAccess.Write,
            _ => System.IO.FileAccess.ReadWrite,
        };
        try
        {
            return new FileAccess { _stream = new FileStream(file, existing ? FileMode.Open : FileMode.Create, access, FileShare.ReadWrite) };
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }

    /// <summary>
    /// Always little-endian here; Godot writes big-endian when BigEndian is set.
    /// </summary>
    public bool Store32(uint value) => Write(Ordered(BitConverter.GetBytes(value)));

    public bool StoreBuffer(byte[] buffer) => Write(buffer ?? System.Array.Empty<byte>());

    // Reads past the end give zeros for the missing bytes.
    public byte Get8() => GetFixed(1)[0];

    public ushort Get16() => BitConverter.ToUInt16(GetFixed(2));

    public uint Get32() => BitConverter.ToUInt32(GetFixed(4));

    public ulong Get64() => BitConverter.ToUInt64(GetFixed(8));

    // At most the bytes left before the end.
    public byte[] GetBuffer(long length)
    {
        var buffer = new byte[Math.Clamp(length, 0, _stream.Length - _stream.Position)];
        int read = _stream.CanRead ? _stream.ReadAtLeast(buffer, buffer.Length, false) : 0;
        return buffer[..read];
    }

    public ulong GetLength() => (ulong)_stream.Length;

    public ulong GetPosition() => (ulong)_stream.Position;

    public void Seek(ulong position) => _stream.Position = (long)position;

    // Disposing closes the file.
    protected override void Dispose(bool disposing) => _stream?.Dispose();

    private bool Write(byte[] bytes)
    {
        if (!_stream.CanWrite)
            return false;
        _stream.Write(bytes);
        return true;
    }

    private byte[] GetFixed(int size)
    {
        byte[] bytes = GetBuffer(size);
        System.Array.Resize(ref bytes, size);
        return Ordered(bytes);
    }

    private static byte[] Ordered(byte[] bytes)
    {
        if (!BitConverter.IsLittleEndian)
            System.Array.Reverse(bytes);
        return bytes;
    }
}
