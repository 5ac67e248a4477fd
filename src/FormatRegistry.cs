using System;
using System.Collections.Generic;

/// <summary>The texel formats by the GUID that TXB streams store.</summary>
internal static class FormatRegistry
{
    private static readonly Dictionary<Guid128, PixelFormat.FormatKey> formats = new Dictionary<Guid128, PixelFormat.FormatKey>();

    internal static void Register(PixelFormat.FormatKey key)
    {
        lock (formats)
            formats[key.Guid] = key;
    }

    /// <summary>The entry of the given GUID; an unknown GUID gives an entry whose instance is null.</summary>
    public static PixelFormat.FormatKey Find(Guid128 guid)
    {
        // Touching a format runs the static initializers that register all of them.
        GC.KeepAlive(PixelFormat.Rgba8888);
        PixelFormat.FormatKey key;
        lock (formats)
            return formats.TryGetValue(guid, out key) ? key : new PixelFormat.FormatKey(guid, null);
    }
}
