using System;

/// <summary>
/// Tells observers that tiles of a source changed: the tile of Key and everything below it
/// (PatchKey.All stands for every tile).
/// </summary>
internal class TileVisit
{
    public readonly IRenderTarget Source;
    public readonly PatchKey Key;

    public TileVisit(IRenderTarget source, PatchKey key)
    {
        Source = source;
        Key = key;
    }

    /// <summary>True when the tile of the given key is one of the changed tiles.</summary>
    public bool Includes(PatchKey key) => Key.Includes(key);

    /// <summary>The same visit as seen from another source, for forwarding to its observers.</summary>
    public virtual TileVisit WithSource(IRenderTarget source) => new TileVisit(source, Key);

    public TileVisit WithSender(IRenderTarget source) => WithSource(source);
}
