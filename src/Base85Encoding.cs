using System.Globalization;

/// <summary>
/// A character stream (the callers' name for it). <see cref="TextStreamBase"/> holds the
/// implementation.
/// </summary>
internal interface Base85Encoding : Disposable, IDataStream
{
    bool CanRead { get; }
    bool CanWrite { get; }
    FilePath Kind { get; }
    TextEncoding Encoding { get; }

    void Flush();
    void Skip(long count);
    int ReadChar();
    int Read(char[] chars, int charsOffset = 0, int charsCount = -1);
    char ReadCharChecked();
    string ReadToEnd();
    void Write(string chars, int charsOffset, int charsCount);
    void Write(char[] chars, int charsOffset, int charsCount);
    void Write(string chars);
    void Write(char[] chars);
    void WriteChar(char c);
    Base85Encoding Clone();
    void CopyTo(Base85Encoding source);
    void Pipe(Base85Encoding target);

    FilePath Name => Kind;
    bool IDataStream.Readable => CanRead;
    bool IDataStream.Writable => CanWrite;
    FilePath IDataStream.ajng => Kind;
    void StreamFlush() => Flush();
    string ReadAll() => ReadToEnd();
    void Write(int value) => Write(value.ToString(CultureInfo.InvariantCulture));
}
