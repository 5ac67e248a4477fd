/*
 * Builds file-error exceptions that carry a FileErrorCode next to a message naming the failing
 * path. Every public way in is a static factory. FromKind gives each kind a fixed message prefix.
 * FromErrorCode, FromLastError and FromException first map a numeric code or HResult through
 * ErrorKindFromCode, and use the raw code or the exception text when no kind matches. The stored
 * kind also decides whether the stack trace is shown.
 */
using System;

[ApiId("FFABF195-65FC-465F-B172-AB9DDCA43A16")]
internal sealed class ArchiveIoException : TinmanException
{
/// <summary>
/// The constructor is private, so instances come only from the factories here. The kind is kept
/// apart from the message so that ErrorKind and ShowStack can branch on it.
/// </summary>
private ArchiveIoException(string source, FileErrorCode kind, string message, ErrorInfo inner = null) : base(source, message, inner) { errorKind = kind; }
/// <summary>
/// Keeps an inner error but always uses Unknown, so the stack is shown.
/// </summary>
internal static ArchiveIoException FromInner(string source, string message, ErrorInfo inner) => new ArchiveIoException(source, FileErrorCode.Unknown, message, inner);

/// <summary>
/// Takes the path as raw text; FromKind routes InvalidPath here through path.ToString().
/// </summary>
[Factory]
public static ArchiveIoException ForInvalidPath(string source, string path) =>
        new ArchiveIoException(source, FileErrorCode.InvalidPath, TextBuilder.CreateParser("Invalid path: <#>").njh(path, null), null);

[Factory] public static ArchiveIoException ForNoReadAccess(string source, FilePath path) => FromKind(source, path, FileErrorCode.NoReadAccess);
[Factory] public static ArchiveIoException ForAccessDenied(string source, FilePath path) => FromKind(source, path, FileErrorCode.AccessDenied);
[Factory] public static ArchiveIoException ForNoWriteAccess(string source, FilePath path) => FromKind(source, path, FileErrorCode.NoWriteAccess);

/// <summary>
/// Both branches yield CorruptedData; a non-null details only adds a second placeholder after the
/// format.
/// </summary>
[Factory]
public static ArchiveIoException ForDataFormat(string source, string format, string details = null)
{
if (details != null) return new ArchiveIoException(source, FileErrorCode.CorruptedData, TextBuilder.CreateEncoder("Invalid '#' data format: #").Append(format, null)
        .njh(details, null), null);
else return new ArchiveIoException(source, FileErrorCode.CorruptedData, TextBuilder.CreateParser("Invalid '#' data format").njh(format, null), null);
}

/// <summary>
/// Also CorruptedData; with details, the template puts them on a new line after the path.
/// </summary>
[Factory]
public static ArchiveIoException ForInvalidFile(string source, FilePath path, string format, string details = null)
{
if (details != null) return new ArchiveIoException(source, FileErrorCode.CorruptedData, TextBuilder.CreateFormatter("Invalid '#' file: #\n#").AppendValue(format, null)
        .Append(path).njh(details, null), null);
else return new ArchiveIoException(source, FileErrorCode.CorruptedData, TextBuilder.CreateEncoder("Invalid '#' file: #").Append(format, null)
        .njh(path), null);
}

[Factory]
public static ArchiveIoException ForUnsupported(string source, FilePath path, string format, string feature) => new ArchiveIoException(source, FileErrorCode.UnsupportedData,
        TextBuilder.CreateFormatter("'#' not supported by '#': #").AppendValue(feature, null).Append(format, null).njh(path), null);

/// <summary>
/// When StringUtil.IsEmptyText judges the message empty, the result is the bare "File error" with
/// no trailing colon.
/// </summary>
[Factory]
public static ArchiveIoException ForFileError(string source, string message) => new ArchiveIoException(source, FileErrorCode.Unknown,
        StringUtil.IsEmptyText(message) ? "File error" :
        TextBuilder.Concat("File error: ", message), null);

[Factory] public static ArchiveIoException FromLastError(string source, FilePath path) => FromErrorCode(source, path, TinmanException.GetLastError());
[Factory]
public static ArchiveIoException FromErrorCode(string source, FilePath path, int code)
{
// Known kinds get FromKind's fixed messages; only unmatched codes keep the number in the text.
FileErrorCode kind = ErrorKindFromCode(code);
if (kind != FileErrorCode.Unknown) return FromKind(source, path, kind);
// Masking with 0xFFFFFFFFL widens to an unsigned long, so a negative int such as 0x80004005 prints
// as eight hex digits rather than a sign-extended value.
return new ArchiveIoException(source, kind, TextBuilder.CreateEncoder("File error (0x#): #").Append(code & 0xFFFFFFFFL, NumberStyle.Hex32).njh(path), null);
}

[Factory]
public static ArchiveIoException FromKind(string source, FilePath path, FileErrorCode kind)
{
// Each listed kind gets its own prefix before the path. InvalidPath instead delegates to
// ForInvalidPath, and any kind without a case, including Unknown, gets "Unknown I/O error".
switch (kind)
{
case FileErrorCode.NotFound: return new ArchiveIoException(source, kind, TextBuilder.ConcatWithValue("Not found: ", path), null);
case FileErrorCode.EndOfFile: return new ArchiveIoException(source, kind, TextBuilder.ConcatWithValue("End of file: ", path), null);
case FileErrorCode.InvalidPath: return ForInvalidPath(source, path.ToString());
case FileErrorCode.DiskFull: return new ArchiveIoException(source, kind, TextBuilder.ConcatWithValue("Disk full: ", path), null);
case FileErrorCode.AccessDenied: return new ArchiveIoException(source, kind, TextBuilder.ConcatWithValue("Access denied: ", path), null);
case FileErrorCode.NoReadAccess: return new ArchiveIoException(source, kind, TextBuilder.ConcatWithValue("No read access: ", path), null);
case FileErrorCode.NoWriteAccess: return new ArchiveIoException(source, kind, TextBuilder.ConcatWithValue("No write access: ", path), null);
case FileErrorCode.SharingViolation: return new ArchiveIoException(source, kind, TextBuilder.ConcatWithValue("Sharing violation: ", path), null);
case FileErrorCode.Timeout: return new ArchiveIoException(source, kind, TextBuilder.ConcatWithValue("Timeout: ", path), null);
case FileErrorCode.Cancelled: return new ArchiveIoException(source, kind, TextBuilder.ConcatWithValue("Cancelled: ", path), null);
case FileErrorCode.CorruptedData: return new ArchiveIoException(source, kind, TextBuilder.ConcatWithValue("Corrupted data: ", path), null);
case FileErrorCode.UnsupportedData: return new ArchiveIoException(source, kind, TextBuilder.ConcatWithValue("Unsupported data: ", path), null);
case FileErrorCode.DirectoryNotEmpty: return new ArchiveIoException(source, kind, TextBuilder.ConcatWithValue("Directory not empty: ", path), null);
default: return new ArchiveIoException(source, kind, TextBuilder.ConcatWithValue("Unknown I/O error: ", path), null);
}
}

/// <summary>
/// FromException uses this when the HResult maps to no kind, placing the exception text in the
/// parentheses.
/// </summary>
[Factory]
public static ArchiveIoException ForFileErrorText(string source, FilePath path, string message) => new ArchiveIoException(source, FileErrorCode.Unknown, TextBuilder.CreateEncoder("File error (#): #").Append(message, null).njh(path), null);

[Factory]
public static ArchiveIoException ForNetworkError(string source, string message)
{
// A null or empty message gives plain "Network error"; both results are of Unknown kind.
if (StringUtil.IsEmptyText(message))
return new ArchiveIoException(source, FileErrorCode.Unknown, "Network error", null);
return new ArchiveIoException(source, FileErrorCode.Unknown, TextBuilder.Concat("Network error: ", message), null);
}

/// <summary>
/// Each ThrowIf helper tags its exception with a fixed source string and the stream's path from
/// FilePath.PathOf.
/// </summary>
public static void ThrowIfCannotRead(IDataStream stream)
        { if (!stream.Readable) throw ForNoReadAccess("IOException.ThrowIfNoRead", FilePath.PathOf(stream)); }
/// <summary>
/// A stream that cannot seek is reported as AccessDenied.
/// </summary>
public static void ThrowIfCannotSeek(BinaryStream stream)
        { if (!stream.CanSeek) throw ForAccessDenied("IOException.ThrowIfNoSeek", FilePath.PathOf(stream)); }
public static void ThrowIfCannotWrite(IDataStream stream)
        { if (!stream.Writable) throw ForNoWriteAccess("IOException.ThrowIfNoWrite", FilePath.PathOf(stream)); }
/// <summary>
/// Unlike ThrowIfCannotWrite, this also rejects a stream whose IsFinished is set, even if it is
/// still writable.
/// </summary>
public static void ThrowIfCannotWriteStream(BinaryStream stream)
        { if (!stream.Writable || stream.IsFinished) throw ForNoWriteAccess("IOException.ThrowIfNoWrite", FilePath.PathOf(stream)); }

/// <summary>
/// Only Unknown-kind errors show the stack trace; every classified kind hides it.
/// </summary>
protected override bool ShowStack { get { return errorKind == FileErrorCode.Unknown; } }

/// <summary>
/// The one-argument form passes true for both flags, so every conditional case below can match.
/// </summary>
[Skip]
private static FileErrorCode ErrorKindFromCode([Skip] int code) =>
        ErrorKindFromCode(code, true, true);
[Skip]
private static FileErrorCode ErrorKindFromCode([Skip] int code, [Skip] bool bRead, [Skip] bool bWrite)
{
if (!bRead && !bWrite) return FileErrorCode.Unknown;
// Unwraps an HResult whose high word is 0x8007 to its low 16 bits. For example, 0x80070002 becomes
// 2 and maps to NotFound. Other negative HResults keep their value, match no case and end as
// Unknown.
if (bRead && (code >> 16 & 0xFFFF) == 0x8007) code &= 0xFFFF;
// Codes 2 and 30 match whatever the flags are; every other case also needs bRead or bWrite as
// written.
switch (code)
{
case 1: case 13: if (bWrite) return FileErrorCode.AccessDenied; break;
case 2: return FileErrorCode.NotFound;
case 3: case 15: case 20: if (bRead) return FileErrorCode.NotFound; break;
case 5: case 21: if (bRead) return FileErrorCode.AccessDenied; break;
case 19: case 0x1D: if (bRead) return FileErrorCode.NoWriteAccess; break;
case 28: if (bWrite) return FileErrorCode.DiskFull; break;
case 30: return FileErrorCode.NoReadAccess;
case 32: case 108: if (bRead) return FileErrorCode.SharingViolation; break;
case 36: if (bWrite) return FileErrorCode.InvalidPath; break;
case 38: if (bRead) return FileErrorCode.EndOfFile; break;
case 39: case 112: if (bRead) return FileErrorCode.DiskFull; break;
case 123: if (bRead) return FileErrorCode.InvalidPath; break;
case 145: if (bRead) return FileErrorCode.DirectoryNotEmpty; break;
case 206: if (bRead) return FileErrorCode.InvalidPath; break;
}
return FileErrorCode.Unknown;
}
[Factory]
public static ArchiveIoException FromException(string source, FilePath path, Exception exception)
{
// The exception's HResult goes through the same mapping, so a wrapped code with high word 0x8007
// is classified like the bare code.
FileErrorCode kind = ErrorKindFromCode(exception.HResult);
if (kind != FileErrorCode.Unknown) return FromKind(source, path, kind);
return ForFileErrorText(source, path, exception.Message);
}

public FileErrorCode ErrorKind { get { return errorKind; } }

/// <summary>
/// Set once in the constructor; read by ErrorKind and ShowStack.
/// </summary>
private readonly FileErrorCode errorKind;
}
