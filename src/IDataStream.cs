/// <summary>
/// A store of bytes that says whether it can be read and written, and where it lives.
/// </summary>
internal interface IDataStream : ErrorContext
{
    /// <summary>Whether the store can be read.</summary>
    bool Readable { get; }

    /// <summary>Whether the store can be written.</summary>
    bool Writable { get; }

    /// <summary>The path of the store.</summary>
    new FilePath ajng { get; }

    FilePath ErrorContext.ajng => ajng;
}
