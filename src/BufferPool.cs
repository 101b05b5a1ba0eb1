/*
 * Reuses Godot StreamPeerBuffer objects: Rent pops and clears a pooled buffer or makes a new
 * little-endian one, and Return keeps at most 16, dropping null or extra buffers.
 */
using System.Collections.Generic;
using Godot;

public static class BufferPool
{
    private static readonly Stack<StreamPeerBuffer> _pool = new();
    private const int MaxPoolSize = 16;

    public static StreamPeerBuffer Rent()
    {
        if (_pool.Count > 0)
        {
            var buf = _pool.Pop();
            buf.Clear();
            return buf;
        }
        var newBuf = new StreamPeerBuffer();
        newBuf.BigEndian = false;
        return newBuf;
    }

    public static void Return(StreamPeerBuffer buffer)
    {
        if (buffer == null || _pool.Count >= MaxPoolSize) return;
        _pool.Push(buffer);
    }
}
