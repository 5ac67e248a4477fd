/*
 * Converts byte arrays to and from Base85 text, flushes a FlushTarget on one or several threads,
 * and walks GZIP and ZIP local headers in a BinaryStream. The archive readers parse fixed header
 * fields and reject unsupported methods or versions with ArchiveIoException. They then either
 * collect entry names or hand the stream, positioned at the entry data, to
 * BufferedStreamFactory.naa or ReadStored. Each reader advances the stream as it goes, so it must
 * start at a specific header offset.
 */
using System;

internal static class IOUtils
{
public static sbyte[] FromBase85(string text) =>
        Base85Codec.nab(MemoryTextStream.FromString(text)).ToBuffer().ToArrayAndDispose();

/// <summary>
/// Each call creates a new queue. The parallel one runs FlushParallel, which builds non-parallel
/// queues for its helper jobs.
/// </summary>
public static JobQueue<FlushTarget> CreateFlushTask(bool parallel) => parallel ?
        JobFactory<FlushTarget>.CreateQueue(new JobStartHandler<FlushTarget>(FlushParallel), "FlushParallel", JobPriority.Normal, null, null, null) :
        JobFactory<FlushTarget>.CreateQueue(new JobStartHandler<FlushTarget>(Flush), "Flush", JobPriority.Normal, null, null, null);

public static string ToBase85(sbyte[] data, int offset, int length)
{
try {
using (MemoryTextStream stream = new MemoryTextStream(1024)) {
// The encoder writes into a clone of the text stream. Its using block ends before SwitchToRead, so
// the read-back text comes after all encoding has finished.
using (BinaryStream encoder = Base85Codec.nab(stream.Clone(), 0, FormatOptions.Compact))
    encoder.WriteSBytes(data, offset, length);
return stream.SwitchToRead().ReadToEnd(); } }
catch (ArchiveIoException exception) { TinmanException.ReportImpossible("IOUtils.ToBase85", exception); return null; } }

private static void Flush(FlushTarget target) => target.FlushNow();

private static void FlushParallel(FlushTarget target)
{
int threads = TaskPool.ThreadCount;
// With one thread or fewer, the target is flushed inline without scheduling.
if (threads <= 1) { target.FlushNow(); return; }
using (IContext data = new IContext("IOUtils")) {
                // Schedules threads − 1 helper flushes and runs one more on the caller. For
                // example, 4 threads give 3 scheduled jobs plus 1 inline, all calling FlushNow on
                // the same target, so FlushNow must tolerate concurrent calls.
                TaskItemVoid[] tasks = new TaskItemVoid[threads - 1];
                for (int i = 0; i < tasks.Length; ++i)
                    tasks[i] = CreateFlushTask(false).Schedule(target, data, null, null);
                target.FlushNow();
                foreach (TaskItemVoid t in tasks) t.Finish(false);
} }

internal static IReadOnlyList<string> ReadGzipHeader(BinaryStream stream)
{
IIndexedList<string> list = new ArrayList<string>(0xC);
// Expects the stream just past the two GZIP magic bytes, at the compression-method byte; only
// method 8 (deflate) is accepted.
int method = stream.ReadUInt8();
if (method != 8) throw ArchiveIoException.ForUnsupported("IOUtils.OpenStreamGZip",
        stream.ajng, "GZIP", TextBuilder.CreateParser("Compression method: #.").njh(method, NumberStyle.Decimal));
int flags = stream.ReadUInt8();
// Skips the 4-byte modification time plus the extra-flags and OS bytes.
stream.Skip(6);
if ((flags & 4) != 0) stream.Skip(stream.ReadUInt16());
// FNAME (flag 8) is the only field collected, so the list holds zero or one name and later header
// fields stay unread.
if ((flags & 8) != 0) list.Add(ReadZeroTerminatedString(stream));
return list; }

[Configure]
internal static BinaryStream OpenGzip([Borrowed] BinaryStream stream, string entryName)
{
int method = stream.ReadUInt8();
if (method != 8) throw ArchiveIoException.ForUnsupported("IOUtils.OpenStreamGZip",
        stream.ajng, "GZIP", TextBuilder.CreateParser("Compression method: #.").njh(method, NumberStyle.Decimal));
int flags = stream.ReadUInt8();
stream.Skip(6);
if ((flags & 4) != 0) stream.Skip(stream.ReadUInt16());
string name;
            if ((flags & 8) != 0)
            {
                name = ReadZeroTerminatedString(stream);
                // A stored name that differs from a non-null entryName is reported as NotFound.
                // With no stored name, entryName is used as given.
                if (entryName != null && !entryName.Equals(name))
                    throw ArchiveIoException.FromKind("IOUtils.OpenStreamGZip", stream.ajng, FileErrorCode.NotFound);
            }
            else name = entryName;
// FCOMMENT (flag 16) is read and dropped, and FHCRC (flag 2) skips a 2-byte CRC, leaving the
// stream at the compressed data.
if ((flags & 0x10) != 0) ReadZeroTerminatedString(stream);
if ((flags & 2) != 0) stream.Skip(2);
long size;
if (stream.CanSeek)
{
// The last 4 bytes of a GZIP file hold the uncompressed size modulo 2^32. PushPosition and
// PopPosition return the stream to the data afterwards. A stream that cannot seek passes 0.
stream.PushPosition(); stream.Position = stream.Length - 4;
size = stream.ReadUInt32();
stream.PopPosition();
}
else size = 0;
// The entry name becomes a child of the archive path only when a name exists and the archive path
// names something.
return name == null || stream.ajng.NamesNothing ?
        BufferedStreamFactory.naa(stream, true, stream.ajng, "GZIP", size) :
        BufferedStreamFactory.naa(stream, true, stream.ajng.ChildPath(name), "GZIP", size);
}

internal static IReadOnlyList<string> ReadZipEntryNames(BinaryStream stream)
{
IIndexedList<string> list = new ArrayList<string>(0xC);
FilePath path = stream.ajng;
// The loop tests the second half of the local-header signature first and reads the next entry's
// first half last. So the stream must start just past the first two signature bytes, and the scan
// stops at the first record that is not a local header.
while (stream.ReadUInt16() == 0x0403)
{
int version = stream.ReadUInt16();
// Versions are stored as major*10+minor, so 45 is reported as 4.5; anything above 20 is refused.
if (version > 20)
    throw ArchiveIoException.ForUnsupported("IOUtils.OpenStreamZip", path, "ZIP",
            TextBuilder.CreateEncoder("ZIP specification version #.#").Append(version / 10, NumberStyle.Decimal)
            .njh(version % 10, NumberStyle.Decimal));
int purpose = stream.ReadInt16();
int method = stream.ReadInt16();
if (method != 0 && method != 8)
    throw ArchiveIoException.ForUnsupported("IOUtils.OpenStreamZip", path, "ZIP",
            TextBuilder.CreateParser("Compression method {0}.").njh(method, NumberStyle.Decimal));
// Skips the modification time, the date and the CRC-32.
stream.Skip(8);
int compressedSize = stream.ReadInt32();
stream.Skip(4);
short nameLength = stream.ReadInt16();
int extraLength = stream.ReadInt16();
using (ByteBuffer buffer = ByteBuffer.Allocate(nameLength))
{
    stream.ReadAll(buffer);
    buffer.Flip();
    list.Add(SingleByteEncoding.Windows1252.GetString(buffer).Replace('\\', '/'));
}
stream.Skip(extraLength);
stream.Skip(compressedSize);
// General-purpose bit 3 means a data descriptor follows the data, and its 0x08074B50 signature is
// optional. If the int just read is that signature, 12 more bytes are skipped; otherwise that int
// was the CRC and 8 bytes remain.
if ((purpose & 8) != 0) stream.Skip(
        stream.ReadInt32() == 0x8074B50 ? 12 : 8);
if (stream.ReadUInt16() != 0x4B50) break;
}
return list; }

[Configure]
internal static BinaryStream OpenZipEntry([Borrowed] BinaryStream stream, string entryName)
{
FilePath path = stream.ajng, rel;
string fileString;
// A null entryName returns the first entry. Otherwise the name must form a valid FilePath and is
// compared using '/' separators.
if (entryName != null)
{
rel = FilePath.FromEntryName(entryName);
if (rel == null)
    throw ArchiveIoException.ForFileErrorText("IOUtils.OpenStreamZip", stream.ajng, TextBuilder.CreateParser("Invalid archive entry: #").njh(entryName, null));
fileString = entryName.Replace('\\', '/');
}
else { rel = null; fileString = null; }
while (stream.ReadUInt16() == 0x0403)
{
int version = stream.ReadUInt16();
if (version > 20)
    throw ArchiveIoException.ForUnsupported("IOUtils.OpenStreamZip", path, "ZIP",
        TextBuilder.CreateEncoder("ZIP specification version #.#").Append(version / 10, NumberStyle.Decimal)
        .njh(version % 10, NumberStyle.Decimal));
int purpose = stream.ReadInt16();
int method = stream.ReadInt16();
if (method != 0 && method != 8)
    throw ArchiveIoException.ForUnsupported("IOUtils.OpenStreamZip", path, "ZIP",
            TextBuilder.CreateParser("Compression method {0}.").njh(method, NumberStyle.Decimal));
stream.Skip(8);
int compressedSize = stream.ReadInt32();
long size = stream.ReadUInt32();
short nameLength = stream.ReadInt16();
int extraLength = stream.ReadInt16();
string name;
using (ByteBuffer buffer = ByteBuffer.Allocate(nameLength))
{
    stream.ReadAll(buffer);
    buffer.Flip();
    name = SingleByteEncoding.Windows1252.GetString(buffer).Replace('\\', '/');
}
stream.Skip(extraLength);
// Deflated entries go to BufferedStreamFactory.naa with the stream at the data; stored ones are
// copied out by ReadStored using the compressed size.
if (fileString == null || name.Equals(fileString))
    return method == 8 ?
            BufferedStreamFactory.naa(stream, true, path.AppendPath(rel ?? FilePath.FromEntryName(name)), "ZIP", size) : ReadStored(stream, compressedSize);
stream.Skip(compressedSize);
if ((purpose & 8) != 0) stream.Skip(
        stream.ReadInt32() == 0x8074B50 ? 12 : 8);
if (stream.ReadUInt16() != 0x4B50) break;
}
// The stream is disposed when no entry matched, and the error names path.AppendPath(rel).
stream.Dispose(); throw ArchiveIoException.FromKind("IOUtils.OpenStreamZip", path.AppendPath(rel), FileErrorCode.NotFound);
}

/// <summary>
/// The next <paramref name="size"/> bytes (a stored entry) in memory, as inflated entries are; the
/// archive stream is disposed, as it is for them.
/// </summary>
private static BinaryStream ReadStored(BinaryStream stream, int size)
{
sbyte[] data = new sbyte[size];
stream.ReadSByteArray(data, 0, size);
stream.Dispose();
return MemoryDataStream.FromBytes(data);
}

private static string ReadZeroTerminatedString(BinaryStream stream)
{
CharArrayBuilder data = new CharArrayBuilder(32);
// Each byte becomes one char of the same value.
while (true) { int x = stream.ReadUInt8(); if (x == 0) break; data.Append((char)x, 1); }
return data.ToString();
}
}
