/// <summary>
/// Defines a character encoding that reads and writes one character at a time, and builds
/// whole-string conversion on top of those calls. FindEncoding turns a name into one of the shared
/// static instances. GetString decodes until ReadChar returns -1. GetBytes sizes its output with
/// GetByteCount and then writes each character with WriteChar, so those two must agree on byte
/// lengths. A positive CharSize means a fixed width; otherwise GetCharByteCount is asked for each
/// character.
/// </summary>
[Singleton]
internal abstract class TextEncoding {
    public abstract int CharSize { get; }
    public abstract string WebName { get; }
    public abstract int ReadChar( ByteBuffer buffer );
    public abstract int ReadCharFromStream(BinaryStream stream);
    public abstract int WriteChar( char character, ByteBuffer buffer );
    public abstract int WriteCharToStream(char character, BinaryStream stream);
    public abstract int GetCharByteCount( char character );

    /// <summary>
    /// Lowercases ASCII letters and keeps only digits and letters, then matches the result. For example, "utf-8"
    /// and "utf_8" both give "utf8". Unknown names and null return fallback.
    /// </summary>
    [Factory]
    public static TextEncoding FindEncoding(string name, TextEncoding fallback = null) {
        if (name == null)
        {
            return fallback;
        }
        CharArrayBuilder builder = new CharArrayBuilder(32);
        for (int index = 0; index < name.Length; index++)
        {
            char character = name[ index];
            if (character >= 'A' && character <= 'Z')
            {
                character = (char)(character + ('a' - 'A'));
            }
            if ((character >= '0' && character <= '9') || (character >= 'a' && character <= 'z'))
            {
                builder.Append(character, 1);
            }
        }
        string key = builder.ToString();
        if (key == "utf8")
        {
            return Utf8;
        }
        if (key == "utf16be")
        {
            return BigEndianUnicode;
        }
        // A bare "utf16" name gives the little-endian instance.
        if (key == "utf16" || key == "utf16le")
        {
            return Unicode;
        }
        if (key == "ascii" || key == "usascii")
        {
            return SingleByteEncoding.UsAscii;
        }
        // Latin-1 and ISO-8859-1 names give the same Windows1252 instance.
        if (key == "cp1252" || key == "iso88591" || key == "latin1" || key == "windows1252")
        {
            return SingleByteEncoding.Windows1252;
        }
        if (key == "437" || key == "cp437" || key == "ibm437")
        {
            return SingleByteEncoding.Cp437;
        }
        return fallback;
    }

    public string GetString( ByteBuffer buffer)
    {
        if (buffer == null)
        {
            return null;
        }
        // The starting capacity assumes every character takes CharSize bytes, so 10 bytes at
        // CharSize 2 leave room for 5 chars. Max keeps a zero CharSize from dividing by zero.
        char[] chars = new char[buffer.Remaining / MathUtil.Max(1, CharSize)];
        int count = 0;
        while (true)
        {
            int code = ReadChar( buffer);
            if (code == -1)
            {
                break;
            }
            // The array grows only when decoding yields more characters than the estimate.
            if (count >= chars.Length)
            {
                chars = ArrayUtil2<char>.Grow( chars, count, count + 1L);
            }
            chars[ count++] = (char)code;
        }
        return StringUtil.FromChars( chars, 0, count);
    }

    [Configure]
    public ByteBuffer GetBytes(string text, [Borrowed] ByteBuffer buffer = null )
    {
        if (text == null)
        {
            // A passed buffer is disposed even when the text is null, so the caller must not use
            // it after this call.
            if (buffer != null)
            {
                buffer.Dispose();
            }
            return null;
        }
        int count = this.GetByteCount( text);
        ByteBuffer result;
        if (buffer == null)
        {
            result = ByteBuffer.Allocate(count);
        }
        else if (buffer.Remaining < count)
        {
            // A buffer too small for the whole text is disposed and replaced, so the caller must
            // use the returned buffer, not the one passed in.
            buffer.Dispose();
            result = ByteBuffer.Allocate(count);
        }
        else
        {
            result = buffer;
        }
        // Writing starts at the buffer's current position, and the window set afterwards covers
        // just the count bytes from there.
        int position = result.Position;
        for (int index = 0; index < text.Length; index++)
        {
            char character = text[index];
            this.WriteChar(character, result);
        }
        result.SetWindow(position, count);
        return result;
    }

    public int GetByteCount(string text) {
        return this.GetByteCountRange(text, 0, text.Length);
    }

    public int GetByteCountRange(string text, int offset, int length) {
        int size = this.CharSize;
        if (size > 0)
        {
            // In the fixed-width case, 5 characters at CharSize 2 give 10 bytes without the text
            // being read.
            return length * size;
        }
        size = 0;
        for (int index = 0; index < length; index++)
        {
            size += this.GetCharByteCount(text[index + offset]);
        }
        return size;
    }

    [Singleton]
    public static readonly TextProcessor Fallback = new CharsetResolver();
    public static readonly TextEncoding BigEndianUnicode = new Utf16BeCharset();
    public static readonly TextEncoding Unicode = new Utf16LeCharset();
    public static readonly TextEncoding Utf8 = new Utf8Charset();
}
