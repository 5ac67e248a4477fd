/// <summary>Streams that convert bytes to and from Ascii85 text.</summary>
internal static class Base85Codec
{
    /// <summary>A byte stream whose bytes are written to target as Ascii85 text.</summary>
    public static BinaryStream Encode(Base85Encoding target, int lineWidth, FormatOptions options) =>
        new Base85EncodeStream(target, lineWidth, options);

    /// <summary>A byte stream that reads the bytes of the Ascii85 text in source.</summary>
    public static BinaryStream Decode(Base85Encoding source) => new Base85DecodeStream(source);

    public static BinaryStream nab(Base85Encoding target, int lineWidth, FormatOptions options) => Encode(target, lineWidth, options);

    public static BinaryStream nab(Base85Encoding source) => Decode(source);
}
