/*
 * Reads and writes replay files made of a header, a stream of tagged frames (checkpoint, input,
 * event) and a keyframe index whose final 8 bytes point back at its own start. Every writer builds
 * its record in a little-endian StreamPeerBuffer and stores it with one call. Readers pull fields
 * straight from FileAccess, except checkpoint bodies, which are gzip-decompressed and parsed from
 * a buffer. A recording needs WriteHeader at file position 0, then frame writes, then
 * UpdateDuration to patch the duration, then WriteKeyframeIndex last. Each checkpoint stores a
 * hash of its uncompressed body, and ComputeCheckpointHash rebuilds the same bytes from live state
 * so the two can be compared.
 */
using Arena2006.Systems.Logging;
using Arena2006.Systems.Matches;
using Arena2006.Systems.Net;
using Godot;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using FileAccess = Godot.FileAccess;

namespace Arena2006.Systems.Replay;

/// <summary>
/// Frame types in a replay file.
/// </summary>
public enum ReplayFrameType : byte
{
    /// <summary>
    /// These values are the one-byte tag at the start of every frame; ReadFrame dispatches on them
    /// and returns null for any other value.
    /// </summary>
    Checkpoint = 1,
    Input = 2,
    Event = 3
}

/// <summary>
/// Base class for replay frames.
/// </summary>
public abstract class ReplayFrame
{
    /// <summary>
    /// Readers set this to the tag they dispatched on; the write methods take frame fields as
    /// separate arguments instead of these objects.
    /// </summary>
    public ReplayFrameType Type;
    public int Tick;
}

/// <summary>
/// Checkpoint frame containing full simulation state.
/// </summary>
public sealed class ReplayCheckpoint : ReplayFrame
{
    /// <summary>
    /// This is read back from the file, not recomputed; compare it with ComputeCheckpointHash over
    /// the same entities and match state.
    /// </summary>
    public uint Hash;                           // Validation hash
    /// <summary>
    /// After reading this is never null, though it may be empty; an entity stored with zero-length
    /// data keeps Data null.
    /// </summary>
    public List<ReplayEntitySnapshot> Entities;
    /// <summary>
    /// This stays null unless the stored flag byte was exactly 1.
    /// </summary>
    public MatchStateSnapshot? MatchState;
}

/// <summary>
/// Input frame containing player inputs.
/// </summary>
public sealed class ReplayInput : ReplayFrame
{
    public int Order;                           // Sorting order within tick
    public int PeerId;
    /// <summary>
    /// A packet stored with length zero reads back as null, not as an empty array.
    /// </summary>
    public byte[] Packet;
}

/// <summary>
/// Event frame for in-game events (join, leave, map change).
/// </summary>
public sealed class ReplayEvent : ReplayFrame
{
    /// <summary>
    /// The event type decides which fields below were stored: PeerJoin fills PeerId, TeamId and
    /// Name, PeerLeave fills only PeerId, and MapChange fills MapName and MapPath; other types
    /// leave all of them at defaults.
    /// </summary>
    public ReplayEventType EventType;
    public int PeerId;
    /// <summary>
    /// This is stored as a signed byte, so only -128..127 survive a round trip.
    /// </summary>
    public int TeamId;
    public string Name;
    public string MapName;
    public string MapPath;
}

/// <summary>
/// Static helper class for replay file I/O operations.
/// </summary>
public static class ReplayFile
{
    public const ushort CurrentFormatVersion = 2;
    /// <summary>
    /// The read and write paths here do not use this value; each header carries its own
    /// KeyframeInterval.
    /// </summary>
    public const int DefaultKeyframeInterval = 300;

    #region Header

    /// <summary>
    /// Write replay header.
    /// </summary>
    public static void WriteHeader(FileAccess file, ReplayHeader header)
    {
        var buffer = new StreamPeerBuffer();
        // Every buffer in this class is set to little-endian so the whole format shares one byte
        // order.
        buffer.BigEndian = false;

        // ReadHeader checks this value before interpreting anything else, so a wrong file is
        // rejected before the version is read.
        buffer.PutU32(1498173522u); // Magic
        buffer.PutU16(header.FormatVersion);
        buffer.PutU32(header.GameVersionHash);
        buffer.Put64(header.RecordingTimestamp);
        buffer.PutU32((uint)header.StartTick);
        // This field sits at byte offset 22 (4+2+4+8+4) from the header start, which is the fixed
        // offset UpdateDuration seeks to. The header must therefore be the first thing in the
        // file, and the fields above must keep their sizes.
        buffer.PutU32(0); // Duration placeholder (updated at end)
        buffer.PutU16(header.TickRate);
        
        // Map name
        WriteString16(buffer, header.MapName ?? "unknown");
        // A null MapPath is stored as empty and a null MapName as "unknown"; both get a 16-bit
        // length and are cut to at most 65535 UTF-8 bytes.
        WriteString16(buffer, header.MapPath ?? "");
        
        buffer.PutU32((uint)header.KeyframeInterval);
        buffer.PutU32(header.RandomSeed);

        // Player roster
        var players = header.Players ?? new List<ReplayPlayerInfo>();
        // The count goes ahead of the entries so ReadHeader knows how many player records to loop
        // over.
        buffer.PutU16((ushort)players.Count);
        foreach (var player in players)
        {
            buffer.PutU32((uint)player.PeerId);
            // Names longer than 255 UTF-8 bytes are cut at a character boundary so the one-byte
            // length fits; a null name is stored as the Player_ placeholder.
            byte[] nameBytes = Utf8Prefix(player.Name ?? $"Player_{player.PeerId}", 255);
            buffer.PutU8((byte)nameBytes.Length);
            // An empty name writes only the zero length byte, which ReadHeader turns back into the
            // Player_ placeholder.
            if (nameBytes.Length > 0)
                buffer.PutData(nameBytes);
            buffer.Put8((sbyte)player.TeamId);
        }

        file.StoreBuffer(buffer.DataArray);
    }

    /// <summary>
    /// Read replay header.
    /// </summary>
    public static ReplayHeader ReadHeader(FileAccess file)
    {
        var header = new ReplayHeader();
        
        uint magic = file.Get32();
        // Any other first four bytes throw before the rest of the header is interpreted.
        if (magic != 1498173522u)
        {
            throw new InvalidOperationException($"Invalid replay file magic number: 0x{magic:X8}");
        }
        
        header.FormatVersion = file.Get16();
        header.GameVersionHash = file.Get32();
        header.RecordingTimestamp = (long)file.Get64();
        
        // Version 1 files have no start tick, so StartTick keeps its default and every later field
        // starts four bytes earlier.
        if (header.FormatVersion >= 2)
        {
            header.StartTick = (int)file.Get32();
        }
        
        // This is still zero if UpdateDuration was never called during recording.
        header.DurationTicks = (int)file.Get32();
        header.TickRate = file.Get16();

        header.MapName = ReadString16(file) ?? "unknown";
        header.MapPath = ReadString16(file) ?? "";

        header.KeyframeInterval = (int)file.Get32();
        header.RandomSeed = file.Get32();

        ushort playerCount = file.Get16();
        header.Players = new List<ReplayPlayerInfo>();
        for (int i = 0; i < playerCount; i++)
        {
            var player = new ReplayPlayerInfo { PeerId = (int)file.Get32() };
            byte nameLen = file.Get8();
            // A zero length reads back as the placeholder, so an empty name and a null name both
            // come back as Player_<id>.
            if (nameLen > 0)
            {
                player.Name = Encoding.UTF8.GetString(file.GetBuffer(nameLen));
            }
            else
            {
                player.Name = $"Player_{player.PeerId}";
            }
            // The byte is reinterpreted as signed, so a team of -1 written as 0xFF reads back as
            // -1.
            player.TeamId = (sbyte)file.Get8();
            header.Players.Add(player);
        }

        return header;
    }

    /// <summary>
    /// Update header duration placeholder at end of recording.
    /// </summary>
    public static void UpdateDuration(FileAccess file, int durationTicks)
    {
        // Seek to duration field (offset after magic 4 + version 2 + hash 4 + timestamp 8 + startTick 4)
        ulong currentPos = file.GetPosition();
        // This is an absolute seek, so it reaches the field only when the header starts at
        // position 0 and includes StartTick, which WriteHeader always writes.
        file.Seek(4 + 2 + 4 + 8 + 4); // Seek to duration field
        file.Store32((uint)durationTicks);
        // Restoring the position lets recording keep appending frames after the patch.
        file.Seek(currentPos); // Restore position
    }

    #endregion

    #region Frame I/O

    /// <summary>
    /// Write a checkpoint frame.
    /// </summary>
    public static uint WriteCheckpoint(FileAccess file, int tick, List<ReplayEntitySnapshot> entities, MatchStateSnapshot? matchState)
    {
        // Serialize entities to compute hash
        var entityBuffer = new StreamPeerBuffer();
        entityBuffer.BigEndian = false;
        
        // The uncompressed body is laid out as the entity count, then id, type byte, 16-bit data
        // length and data for each entity, then a match-state flag and the optional state.
        // ComputeCheckpointHash writes the same layout, so a change here must be made there too or
        // the stored and recomputed hashes stop matching.
        entityBuffer.PutU16((ushort)(entities?.Count ?? 0));
        if (entities != null)
        {
            foreach (var entity in entities)
            {
                entityBuffer.PutU32((uint)entity.EntityId);
                entityBuffer.PutU8(entity.EntityType);
                // Null data and empty data both store length 0 and both read back as null.
                entityBuffer.PutU16((ushort)(entity.Data?.Length ?? 0));
                if (entity.Data != null && entity.Data.Length > 0)
                    entityBuffer.PutData(entity.Data);
            }
        }

        // Serialize match state
        if (matchState.HasValue)
        {
            // ReadCheckpointFrame parses match state only when this flag is exactly 1.
            entityBuffer.PutU8(1); // Has match state
            WriteMatchState(entityBuffer, matchState.Value);
        }
        else
        {
            entityBuffer.PutU8(0); // No match state
        }

        // Compute hash
        uint hash = ComputeHash(entityBuffer.DataArray);

        // Compress entity data
        byte[] compressed = Compress(entityBuffer.DataArray);

        // Write frame
        var frameBuffer = new StreamPeerBuffer();
        // The hash above covers the uncompressed bytes, so it does not depend on the compressor's
        // output.
        frameBuffer.BigEndian = false;
        
        // The frame header is tag, tick, hash and compressed length; the length lets
        // ReadCheckpointFrame read exactly the gzip block that follows.
        frameBuffer.PutU8((byte)ReplayFrameType.Checkpoint);
        frameBuffer.PutU32((uint)tick);
        frameBuffer.PutU32(hash);
        frameBuffer.PutU32((uint)compressed.Length);
        
        file.StoreBuffer(frameBuffer.DataArray);
        // The compressed body follows the frame header directly, with nothing between them.
        file.StoreBuffer(compressed);

        // Returning the hash gives the caller the value stored in the frame without serializing
        // again.
        return hash;
    }

    /// <summary>
    /// Write an input frame.
    /// </summary>
    public static void WriteInput(FileAccess file, int tick, int order, int peerId, byte[] packet)
    {
        var buffer = new StreamPeerBuffer();
        buffer.BigEndian = false;
        
        buffer.PutU8((byte)ReplayFrameType.Input);
        // Tick, order and peer id are written as unsigned 32-bit values and cast back to int on
        // read, so negative values round-trip unchanged.
        buffer.PutU32((uint)tick);
        buffer.PutU32((uint)order);
        buffer.PutU32((uint)peerId);
        // The packet length is a 16-bit field; a null packet stores length 0.
        buffer.PutU16((ushort)(packet?.Length ?? 0));
        if (packet != null && packet.Length > 0)
            buffer.PutData(packet);
        
        file.StoreBuffer(buffer.DataArray);
    }

    /// <summary>
    /// Write an event frame.
    /// </summary>
    public static void WriteEvent(FileAccess file, ReplayEventType eventType, int tick,
        int peerId = 0, int teamId = 0, string name = null, string mapName = null, string mapPath = null)
    {
        var buffer = new StreamPeerBuffer();
        buffer.BigEndian = false;
        
        buffer.PutU8((byte)ReplayFrameType.Event);
        buffer.PutU32((uint)tick);
        // Only the fields for this event type follow. ReadEventFrame uses the same switch, so both
        // must list the same cases with the same field order.
        buffer.PutU8((byte)eventType);
        
        // For an event type with no case here, the frame ends right after the type byte.
        switch (eventType)
        {
            case ReplayEventType.PeerJoin:
                buffer.PutU32((uint)peerId);
                buffer.Put8((sbyte)teamId);
                // Join names use an 8-bit length, limiting them to 255 bytes, while map strings
                // use 16-bit lengths.
                WriteString8(buffer, name ?? $"Player_{peerId}");
                break;
                
            case ReplayEventType.PeerLeave:
                buffer.PutU32((uint)peerId);
                break;
                
            case ReplayEventType.MapChange:
                WriteString16(buffer, mapName ?? "");
                WriteString16(buffer, mapPath ?? "");
                break;
        }
        
        file.StoreBuffer(buffer.DataArray);
    }

    #endregion

    #region Reader

    /// <summary>
    /// Read the next frame from the file.
    /// Returns null at EOF.
    /// </summary>
    public static ReplayFrame ReadFrame(FileAccess file)
    {
        // At end of file this returns null before reading, so a caller can loop until it gets
        // null.
        if (file.GetPosition() >= file.GetLength())
            return null;

        // The tag byte is consumed before dispatch, and an unknown tag logs and returns the same
        // null as end of file.
        ReplayFrameType type = (ReplayFrameType)file.Get8();
        
        switch (type)
        {
            case ReplayFrameType.Checkpoint:
                return ReadCheckpointFrame(file);
                
            case ReplayFrameType.Input:
                return ReadInputFrame(file);
                
            case ReplayFrameType.Event:
                return ReadEventFrame(file);
                
            default:
                Log.Net(LogLevel.Error, "replay_unknown_frame_type", ("frame_type", type));
                return null;
        }
    }

    #endregion

    #region Keyframe Index

    /// <summary>
    /// Write keyframe index at end of file.
    /// </summary>
    public static void WriteKeyframeIndex(FileAccess file, List<ReplayKeyframeEntry> entries)
    {
        // The position is captured before writing so the trailing 8 bytes point at the entry
        // count, where ReadKeyframeIndex seeks.
        long currentPos = (long)file.GetPosition();
        
        var buffer = new StreamPeerBuffer();
        buffer.BigEndian = false;
        
        buffer.PutU32((uint)entries.Count);
        // Each entry takes 12 bytes: a 32-bit tick and a 64-bit file offset.
        foreach (var entry in entries)
        {
            buffer.PutU32((uint)entry.Tick);
            buffer.Put64(entry.FileOffset);
        }
        
        // This trailer is written last, so a reader finds the index by reading the final 8 bytes
        // of the file.
        buffer.Put64(currentPos); // Reference to this index
        file.StoreBuffer(buffer.DataArray);
    }

    /// <summary>
    /// Read keyframe index from end of file.
    /// </summary>
    public static List<ReplayKeyframeEntry> ReadKeyframeIndex(FileAccess file)
    {
        // Index offset is last 8 bytes
        ulong length = file.GetLength();
        // The smallest possible index is 12 bytes: a 4-byte count of zero plus the 8-byte trailer.
        if (length < 12)
            throw new InvalidOperationException("Replay file too short for keyframe index");
        file.Seek(length - 8);
        ulong indexOffset = file.Get64();
        // The count and the trailer must fit after the index start, so any offset past length-12
        // is rejected.
        if (indexOffset > length - 12)
            throw new InvalidOperationException($"Invalid keyframe index offset: {indexOffset}");
        
        file.Seek(indexOffset);
        uint rawCount = file.Get32();
        // This is the number of bytes between the end of the count and the trailer. Example: with
        // one entry and the index at offset X, the file is X+24 long, available is
        // X+24-8-(X+4)=12, and 1*12 fits.
        ulong available = length - 8 - file.GetPosition();
        // Multiplying as ulong keeps a huge count from overflowing before the comparison.
        if ((ulong)rawCount * 12 > available)
            throw new InvalidOperationException($"Invalid keyframe index count: {rawCount}");
        int count = (int)rawCount;
        
        var entries = new List<ReplayKeyframeEntry>();
        for (int i = 0; i < count; i++)
        {
            entries.Add(new ReplayKeyframeEntry
            {
                Tick = (int)file.Get32(),
                FileOffset = (long)file.Get64()
            });
        }
        
        // The file is left positioned after the last entry, so callers must seek before reading
        // frames again.
        return entries;
    }

    #endregion

    #region Utility

    /// <summary>
    /// Compute hash of checkpoint data for validation.
    /// </summary>
    public static uint ComputeCheckpointHash(List<ReplayEntitySnapshot> entities, MatchStateSnapshot? matchState)
    {
        // This rebuilds exactly the uncompressed body WriteCheckpoint hashes, so the same entities
        // and match state give the hash the frame stored.
        var buffer = new StreamPeerBuffer();
        buffer.BigEndian = false;
        
        // Serialize all entity data
        buffer.PutU16((ushort)(entities?.Count ?? 0));
        if (entities != null)
        {
            foreach (var entity in entities)
            {
                buffer.PutU32((uint)entity.EntityId);
                buffer.PutU8(entity.EntityType);
                buffer.PutU16((ushort)(entity.Data?.Length ?? 0));
                if (entity.Data != null && entity.Data.Length > 0)
                    buffer.PutData(entity.Data);
            }
        }

        // Include match state
        if (matchState.HasValue)
        {
            buffer.PutU8(1);
            WriteMatchState(buffer, matchState.Value);
        }
        else
        {
            buffer.PutU8(0);
        }

        return ComputeHash(buffer.DataArray);
    }

    // Private helpers
    private static ReplayFrame ReadCheckpointFrame(FileAccess file)
    {
        int tick = (int)file.Get32();
        uint hash = file.Get32();
        uint compressedSize = file.Get32();
        ulong position = file.GetPosition();
        ulong length = file.GetLength();
        // A compressed length that would run past the end of the file is rejected before any
        // buffer is read.
        if (position > length || compressedSize > length - position)
            throw new InvalidOperationException($"Invalid checkpoint size: {compressedSize}");
        
        byte[] compressed = file.GetBuffer(compressedSize);
        // GZipStream throws on data that is not valid gzip, and nothing here catches it.
        byte[] decompressed = Decompress(compressed);
        
        // Parse decompressed data
        var buffer = new StreamPeerBuffer();
        buffer.BigEndian = false;
        buffer.DataArray = decompressed;
        
        ushort entityCount = buffer.GetU16();
        var entities = new List<ReplayEntitySnapshot>();
        for (int i = 0; i < entityCount; i++)
        {
            var entity = new ReplayEntitySnapshot
            {
                EntityId = (int)buffer.GetU32(),
                EntityType = buffer.GetU8()
            };
            ushort dataLen = buffer.GetU16();
            if (dataLen > 0)
            {
                // GetData returns an error code and the bytes; on any error code the entity keeps
                // null Data.
                var result = buffer.GetData(dataLen);
                if ((int)result[0] == (int)Error.Ok)
                    entity.Data = result[1].AsByteArray();
            }
            entities.Add(entity);
        }

        MatchStateSnapshot? matchState = null;
        byte hasMatchState = buffer.GetU8();
        // Any flag value other than 1 leaves MatchState null.
        if (hasMatchState == 1)
        {
            matchState = ReadMatchState(buffer);
        }

        return new ReplayCheckpoint
        {
            Type = ReplayFrameType.Checkpoint,
            Tick = tick,
            Hash = hash,
            Entities = entities,
            MatchState = matchState
        };
    }

    /// <summary>
    /// This reads the fields after the tag byte in the order WriteInput stored them.
    /// </summary>
    private static ReplayFrame ReadInputFrame(FileAccess file)
    {
        int tick = (int)file.Get32();
        int order = (int)file.Get32();
        int peerId = (int)file.Get32();
        ushort packetLen = file.Get16();
        
        byte[] packet = null;
        if (packetLen > 0)
        {
            packet = file.GetBuffer(packetLen);
        }

        return new ReplayInput
        {
            Type = ReplayFrameType.Input,
            Tick = tick,
            Order = order,
            PeerId = peerId,
            Packet = packet
        };
    }

    /// <summary>
    /// This mirrors WriteEvent after the tag: tick, event type, then the fields for that type.
    /// </summary>
    private static ReplayFrame ReadEventFrame(FileAccess file)
    {
        int tick = (int)file.Get32();
        ReplayEventType eventType = (ReplayEventType)file.Get8();

        var frame = new ReplayEvent
        {
            Type = ReplayFrameType.Event,
            Tick = tick,
            EventType = eventType
        };

        switch (eventType)
        {
            case ReplayEventType.PeerJoin:
                frame.PeerId = (int)file.Get32();
                frame.TeamId = (sbyte)file.Get8();
                frame.Name = ReadString8(file);
                break;
                
            case ReplayEventType.PeerLeave:
                frame.PeerId = (int)file.Get32();
                break;
                
            case ReplayEventType.MapChange:
                frame.MapName = ReadString16(file);
                frame.MapPath = ReadString16(file);
                break;
        }

        return frame;
    }

    /// <summary>
    /// Match state is written in a fixed order that ReadMatchState consumes field by field. The
    /// objective and RoundsToWin come last because the reader treats them as optional trailing
    /// bytes.
    /// </summary>
    private static void WriteMatchState(StreamPeerBuffer buffer, MatchStateSnapshot snapshot)
    {
        buffer.PutU8((byte)snapshot.Phase);
        buffer.PutU8((byte)snapshot.GameModePhase);
        buffer.PutFloat(snapshot.PhaseTimeRemaining);
        buffer.PutU16((ushort)snapshot.RoundNumber);
        buffer.PutU32((uint)snapshot.ServerTick);
        buffer.Put8((sbyte)snapshot.WinningTeam);
        buffer.PutU8((byte)(snapshot.WeaponsEnabled ? 1 : 0));
        
        // At most 8 team scores are stored, each clamped to 0..65535, so a score of 70000 is
        // stored as 65535 and a negative score as 0.
        int teamCount = Math.Min(snapshot.TeamScores?.Length ?? 0, 8);
        buffer.PutU8((byte)teamCount);
        for (int i = 0; i < teamCount; i++)
            buffer.PutU16((ushort)Mathf.Clamp(snapshot.TeamScores[i], 0, 65535));

        // ModeId is cut to 255 UTF-8 bytes at a character boundary so its one-byte length fits.
        byte[] modeBytes = Utf8Prefix(snapshot.ModeId ?? "", 255);
        buffer.PutU8((byte)modeBytes.Length);
        if (modeBytes.Length > 0)
            buffer.PutData(modeBytes);

        // Objective
        buffer.PutU8((byte)snapshot.Objective.Status);
        buffer.PutFloat(snapshot.Objective.TimeRemaining);
        buffer.Put8((sbyte)snapshot.Objective.SiteIndex);
        buffer.PutU16((ushort)Mathf.Clamp(snapshot.RoundsToWin, 0, 65535));
    }

    private static MatchStateSnapshot ReadMatchState(StreamPeerBuffer buffer)
    {
        var snapshot = new MatchStateSnapshot
        {
            Phase = (MatchPhase)buffer.GetU8(),
            GameModePhase = (GameModePhaseType)buffer.GetU8(),
            PhaseTimeRemaining = buffer.GetFloat(),
            RoundNumber = buffer.GetU16(),
            ServerTick = (int)buffer.GetU32(),
            WinningTeam = buffer.Get8(),
            WeaponsEnabled = buffer.GetU8() == 1
        };

        // A stored count of zero gives an empty array, not null.
        byte teamCount = buffer.GetU8();
        snapshot.TeamScores = new int[teamCount];
        for (int i = 0; i < teamCount; i++)
            snapshot.TeamScores[i] = buffer.GetU16();

        // If GetData reports an error, ModeId stays unset.
        byte modeLen = buffer.GetU8();
        if (modeLen > 0)
        {
            var result = buffer.GetData(modeLen);
            if ((int)result[0] == (int)Error.Ok)
                snapshot.ModeId = Encoding.UTF8.GetString(result[1].AsByteArray());
        }

        // Objective (if remaining data available)
        if (buffer.GetAvailableBytes() >= 6)
        {
            // The objective is read only when at least 6 bytes (1 status, 4 float, 1 site) remain;
            // otherwise Objective keeps its default, so match state that ends after ModeId still
            // parses.
            snapshot.Objective = new ObjectiveState
            {
                Status = buffer.GetU8(),
                TimeRemaining = buffer.GetFloat(),
                SiteIndex = buffer.Get8()
            };
        }

        // RoundsToWin is likewise read only if its two bytes remain, and otherwise stays at its
        // default.
        if (buffer.GetAvailableBytes() >= 2)
        {
            snapshot.RoundsToWin = buffer.GetU16();
        }

        return snapshot;
    }

    private static void WriteString8(StreamPeerBuffer buffer, string value)
    {
        // Null is written as an empty string, which takes only the zero length byte.
        byte[] bytes = Utf8Prefix(value ?? "", 255);
        buffer.PutU8((byte)bytes.Length);
        if (bytes.Length > 0)
            buffer.PutData(bytes);
    }

    private static void WriteString16(StreamPeerBuffer buffer, string value)
    {
        byte[] bytes = Utf8Prefix(value ?? "", 65535);
        buffer.PutU16((ushort)bytes.Length);
        if (bytes.Length > 0)
            buffer.PutData(bytes);
    }

    // Only as many bytes as the length field holds are written, cut at a whole UTF-8 character.
    private static byte[] Utf8Prefix(string value, int maxBytes)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(value);
        int length = Math.Min(bytes.Length, maxBytes);
        // The cut steps back while the byte at the cut point is a UTF-8 continuation byte
        // (10xxxxxx), so no character is split. Example: "é" is C3 A9; with maxBytes 1 the cut
        // lands on A9, steps back to 0 and returns an empty array.
        while (length < bytes.Length && (bytes[length] & 0xC0) == 0x80)
            length--;
        return bytes[..length];
    }

    private static string ReadString8(FileAccess file)
    {
        byte len = file.Get8();
        // A zero length returns an empty string without calling GetBuffer, so these readers never
        // return null.
        if (len == 0) return "";
        return Encoding.UTF8.GetString(file.GetBuffer(len));
    }

    private static string ReadString16(FileAccess file)
    {
        ushort len = file.Get16();
        if (len == 0) return "";
        return Encoding.UTF8.GetString(file.GetBuffer(len));
    }

    private static string ReadString16(StreamPeerBuffer buffer)
    {
        ushort len = buffer.GetU16();
        if (len == 0) return "";
        var result = buffer.GetData(len);
        // This is the in-memory variant: a failed GetData yields an empty string instead of
        // throwing.
        if ((int)result[0] == (int)Error.Ok)
            return Encoding.UTF8.GetString(result[1].AsByteArray());
        return "";
    }

    private static byte[] Compress(byte[] data)
    {
        using (var output = new MemoryStream())
        {
            using (var gzip = new GZipStream(output, CompressionLevel.Fastest))
            {
                // The gzip stream must be disposed before output.ToArray so its final block and
                // trailer are flushed; reading the output earlier would give a truncated stream.
                gzip.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }
    }

    private static byte[] Decompress(byte[] compressed)
    {
        using (var input = new MemoryStream(compressed))
        using (var gzip = new GZipStream(input, CompressionMode.Decompress))
        using (var output = new MemoryStream())
        {
            // The whole body is inflated into memory, so the result's size is bounded only by what
            // the gzip data expands to.
            gzip.CopyTo(output);
            return output.ToArray();
        }
    }

    private static uint ComputeHash(byte[] data)
    {
        // FNV-1a hash
        uint hash = 2166136261;
        // A null array returns the starting value unchanged, the same result as an empty array.
        if (data == null) return hash;
        
        foreach (byte b in data)
        {
            hash ^= b;
            // The multiplication relies on unsigned 32-bit wraparound, so the result always stays
            // within uint.
            hash *= 16777619;
        }
        return hash;
    }

    #endregion
}
