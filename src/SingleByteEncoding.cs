/// <summary>
/// Base for encodings with exactly one byte per character; it adds char-code conversion and holds
/// the shared ASCII, 437 and Windows1252 instances.
/// </summary>
[Singleton]
internal abstract class SingleByteEncoding : TextEncoding
{
    public abstract char ToChar(int code);
    public abstract int ToCode(char character);

    public sealed override int CharSize => 1;

    public static readonly SingleByteEncoding UsAscii = new AsciiEncoding();
    public static readonly SingleByteEncoding Cp437 = new Cp437Charset();
    public static readonly SingleByteEncoding Windows1252 = new Latin1Charset();
}
