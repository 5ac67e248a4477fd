/*
 * In-memory byte and character streams, byte-order-mark handling, TCP socket connections and
 * default serialization helpers. MemoryDataStream and MemoryTextStream each hold one growable
 * store and work in two modes: data is written first, then SwitchToRead makes the written content
 * the range that reads consume, and reads or writes in the wrong mode throw. DetectEncoding and
 * WriteByteOrderMark pick a TextEncoding from or for a byte-order mark and pass the stream to
 * CreateTextReader. SocketConnection moves bytes between caller buffers and a socket through one
 * pinned 65536-byte staging array, and SocketEndpoint and SocketServer create those connections.
 * ArrayCodec stores object sequences as a count prefix where -1 stands for null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal static class DataStreamExtensions
{
	/// <summary>
	/// Reads a byte-order mark at the current position and returns the stream wrapped by
	/// CreateTextReader with the matching encoding; when no full mark is present, the caller's
	/// encoding, or UsAscii if none is given, is used and no bytes are consumed.
	/// </summary>
	[Configure]
	[Releases]
	public static Base85Encoding DetectEncoding(this BinaryStream @this, TextEncoding encoding = null)
	{
		TextEncoding detected = null;
		// Saved so a partial mark, such as 0xEF followed by anything but 0xBB 0xBF, can be undone
		// and those bytes read as text.
		long position = @this.Position;
		// ReadByte gives -1 at end of data, so an empty or short stream falls back to the default
		// encoding.
		int first = @this.ReadByte();
		// The bytes 0xEF 0xBB 0xBF are the UTF-8 byte-order mark; the other branches test
		// 0xFE 0xFF (big-endian UTF-16) and 0xFF 0xFE (little-endian UTF-16).
		if (first == 0xEF)
		{
			if (@this.ReadByte() == 0xBB && @this.ReadByte() == 0xBF)
			{
				detected = TextEncoding.Utf8;
			}
		}
		else if (first == 0xFE)
		{
			if (@this.ReadByte() == 0xFF)
			{
				detected = TextEncoding.BigEndianUnicode;
			}
		}
		else if (first == 0xFF)
		{
			if (@this.ReadByte() == 0xFE)
			{
				detected = TextEncoding.Unicode;
			}
		}
		// Reached both when there is no mark and when a mark broke off after its first or second
		// byte.
		if (detected == null)
		{
			@this.Position = position;
			detected = encoding ?? SingleByteEncoding.UsAscii;
		}
		return @this.CreateTextReader(detected);
	}

	/// <summary>
	/// Writes the byte-order mark for UTF-8 or either UTF-16 order at the current position, then
	/// wraps the stream with that encoding; any other encoding, including the UsAscii default,
	/// writes nothing.
	/// </summary>
	[Configure]
	[Releases]
	public static Base85Encoding WriteByteOrderMark(this BinaryStream @this, TextEncoding encoding = null)
	{
		TextEncoding used = encoding ?? SingleByteEncoding.UsAscii;
		if (used == TextEncoding.Utf8)
		{
			// WriteByte takes sbyte, so the mark bytes are given in two's complement: -17, -69 and
			// -65 are 0xEF, 0xBB and 0xBF.
			@this.WriteByte(-17);
			@this.WriteByte(-69);
			@this.WriteByte(-65);
		}
		else if (used == TextEncoding.BigEndianUnicode)
		{
			// -2 and -1 are 0xFE and 0xFF, in big-endian order.
			@this.WriteByte(-2);
			@this.WriteByte(-1);
		}
		else if (used == TextEncoding.Unicode)
		{
			// The same two bytes reversed for little-endian: 0xFF then 0xFE.
			@this.WriteByte(-1);
			@this.WriteByte(-2);
		}
		return @this.CreateTextReader(used);
	}
}

internal sealed partial class MemoryDataStream : DataStreamBase, IBufferProvider<ByteBuffer>
{
	/// <summary>
	/// The backing store; in write mode its Position marks the end of data, in read mode Position
	/// is the read cursor and Limit the end. GrowCapacity replaces it, so references obtained from
	/// Buffer or WriteChunk go stale after any write that grows it.
	/// </summary>
	[Borrowed]
	private ByteBuffer m_buffer;

	/// <summary>
	/// True in read mode, false in write mode; CanRead and CanWrite are both derived from it, so
	/// the stream is never readable and writable at once.
	/// </summary>
	private bool m_readonly;

	public override bool CanRead => m_readonly;

	public override bool CanSeek => true;

	public override bool CanWrite => !m_readonly;

	public ByteBuffer Buffer => m_buffer;

	/// <summary>
	/// Write mode reports the bytes written so far; read mode reports the whole readable range, not
	/// what is left of it.
	/// </summary>
	public override long Length => (!m_readonly) ? m_buffer.Position : m_buffer.Limit;

	public override FilePath Name => FilePath.Empty;

	public override long Position
	{
		get
		{
			return m_buffer.Position;
		}
		set
		{
			// In read mode seeking is limited to the readable range and never grows the buffer.
			if (m_readonly)
			{
				if (value > m_buffer.Limit)
				{
					throw ArchiveIoException.FromKind("MemoryDataStream.Position", Name, FileErrorCode.EndOfStream);
				}
				m_buffer.Position = (int)value;
				return;
			}
			// In write mode any position is allowed and the buffer is grown to hold it plus 1024
			// spare bytes; seeking to 70000 in a 65536-byte buffer calls GrowCapacity with 71024.
			// Seeking forward also moves the end of data, since Length is Position here.
			long desiredCapacity = value + 1024;
			if (desiredCapacity > m_buffer.Capacity)
			{
				GrowCapacity(desiredCapacity);
			}
			m_buffer.Position = (int)value;
		}
	}

	[Configure]
	[Factory]
	public static MemoryDataStream FromBytes(sbyte[] bytes)
	{
		return FromBytesRange(bytes, 0, bytes.Length);
	}

	/// <summary>
	/// Copies the range into a new stream sized to it and switches to read mode; dataLength 0 still
	/// works because the size is raised to at least 1, and the constructor raises it to 12. An
	/// ArchiveIoException is reported as impossible and null is returned.
	/// </summary>
	[Configure]
	[Factory]
	public static MemoryDataStream FromBytesRange(sbyte[] bytes, int dataOffset, int dataLength)
	{
		MemoryDataStream memoryDataStream = new MemoryDataStream(Math.Max(1, dataLength));
		try
		{
			memoryDataStream.m_buffer.PutBytes(bytes, dataOffset, dataLength);
			memoryDataStream.SwitchToRead();
		}
		catch (ArchiveIoException problem)
		{
			TinmanException.ReportImpossible("MemoryDataStream.For", problem);
			return null;
		}
		return memoryDataStream;
	}

	/// <summary>
	/// Wraps the caller's buffer in read mode by reference, without copying; its remaining bytes
	/// are what the read methods consume. ReleaseResources disposes it together with the stream.
	/// </summary>
	[Configure]
	[Factory]
	public static MemoryDataStream FromBuffer([Borrowed] ByteBuffer buffer)
	{
		return new MemoryDataStream(buffer);
	}

	/// <summary>
	/// The size is raised to at least 12 bytes; the stream starts empty in write mode.
	/// </summary>
	public MemoryDataStream(int initialSize = 65536)
	{
		m_buffer = ByteBuffer.Allocate(Math.Max(12, initialSize));
	}

	/// <summary>
	/// Pooled streams are built by MemoryDataStreamFactory, and each one is reset to empty write
	/// mode whenever it is taken.
	/// </summary>
	[Configure]
	public static ObjectPool<MemoryDataStream> CreatePool(string name, int bufferSize, int maxConcurrentCount)
	{
		return new ObjectPool<MemoryDataStream>(name, new MemoryDataStreamFactory(bufferSize), maxConcurrentCount, 0, null);
	}

	/// <summary>
	/// The data is already in memory, so read-ahead and buffering return this same stream;
	/// read-ahead still requires read mode.
	/// </summary>
	public override BinaryStream CreateReadAhead(int newSize = 65536, int growthFactor = 16)
	{
		ArchiveIoException.ThrowIfCannotRead(this);
		return this;
	}

	public override BinaryStream CreateBuffered(int newSize = 65536)
	{
		return this;
	}

	/// <summary>
	/// Resets to empty write mode, first growing the buffer if position exceeds its capacity; any
	/// data written or left unread is discarded.
	/// </summary>
	public void EnsureCapacity(int position = 0)
	{
		if (position > m_buffer.Capacity)
		{
			GrowCapacity(position);
		}
		m_buffer.Rewind();
		m_readonly = false;
	}

	/// <summary>
	/// Throws when already in read mode, so it must follow the writes and run once per fill; Flip
	/// turns the written bytes into the range the read methods consume.
	/// </summary>
	public void SwitchToRead()
	{
		ArchiveIoException.ThrowIfCannotWriteStream(this);
		m_buffer.Flip();
		m_readonly = true;
	}

	/// <summary>
	/// Copies as many bytes as both buffers allow into buffer; returns 0, not -1, when either side
	/// has no room or no data.
	/// </summary>
	public override int ReadInto(ByteBuffer buffer)
	{
		if (!m_readonly)
		{
			throw ArchiveIoException.ForNoReadAccess("MemoryDataStream.Read", Name);
		}
		int count = Math.Min(buffer.Remaining, m_buffer.Remaining);
		if (count > 0)
		{
			m_buffer.PutBuffer(buffer, count);
		}
		return count;
	}

	public override short ReadInt16()
	{
		if (!m_readonly)
		{
			throw ArchiveIoException.ForNoReadAccess("MemoryDataStream.ReadInt16", Name);
		}
		// Too few bytes throws EndOfStream instead of returning a partial value; byte order comes
		// from the inherited Endianness, and the other fixed-size reads follow the same pattern.
		if (m_buffer.Remaining < 2)
		{
			throw ArchiveIoException.FromKind("MemoryDataStream.ReadInt16", Name, FileErrorCode.EndOfStream);
		}
		return m_buffer.ReadShort(Endianness);
	}

	public override int ReadInt32()
	{
		if (!m_readonly)
		{
			throw ArchiveIoException.ForNoReadAccess("MemoryDataStream.ReadInt32", Name);
		}
		if (m_buffer.Remaining < 4)
		{
			throw ArchiveIoException.FromKind("MemoryDataStream.ReadInt32", Name, FileErrorCode.EndOfStream);
		}
		return m_buffer.ReadInt(Endianness);
	}

	public override long ReadInt64()
	{
		if (!m_readonly)
		{
			throw ArchiveIoException.ForNoReadAccess("MemoryDataStream.ReadInt64", Name);
		}
		if (m_buffer.Remaining < 8)
		{
			throw ArchiveIoException.FromKind("MemoryDataStream.ReadInt64", Name, FileErrorCode.EndOfStream);
		}
		return m_buffer.ReadLong(Endianness);
	}

	public override sbyte ReadSByte()
	{
		if (!m_readonly)
		{
			throw ArchiveIoException.ForNoReadAccess("MemoryDataStream.ReadInt8", Name);
		}
		if (m_buffer.Remaining < 1)
		{
			throw ArchiveIoException.FromKind("MemoryDataStream.ReadInt8", Name, FileErrorCode.EndOfStream);
		}
		return m_buffer.ReadByte();
	}

	/// <summary>
	/// Moves all unread bytes into a new flipped buffer and disposes this stream, so nothing may
	/// use the stream afterwards.
	/// </summary>
	public override ByteBuffer ToBuffer()
	{
		if (!m_readonly)
		{
			throw ArchiveIoException.ForNoReadAccess("MemoryDataStream.ReadToEnd", Name);
		}
		int remaining = m_buffer.Remaining;
		ByteBuffer result = ByteBuffer.Allocate(remaining);
		m_buffer.PutBuffer(result, remaining);
		result.Flip();
		Dispose();
		return result;
	}

	/// <summary>
	/// Skipping past the end throws and leaves the cursor unchanged.
	/// </summary>
	public override void Skip(long count)
	{
		if (!m_readonly)
		{
			throw ArchiveIoException.ForNoReadAccess("MemoryDataStream.Skip", Name);
		}
		if (m_buffer.Remaining < count)
		{
			throw ArchiveIoException.FromKind("MemoryDataStream.Skip", Name, FileErrorCode.EndOfStream);
		}
		m_buffer.Position = (int)(m_buffer.Position + count);
	}

	/// <summary>
	/// Copies everything written so far, bytes 0 up to Position, into a new buffer; unlike ToBuffer
	/// it works only in write mode and leaves the stream usable.
	/// </summary>
	[Configure]
	public ByteBuffer ToBuffer2()
	{
		if (m_readonly)
		{
			throw ArchiveIoException.ForNoWriteAccess("MemoryDataStream.ToBuffer", Name);
		}
		ByteBuffer result = ByteBuffer.Allocate(m_buffer.Position);
		m_buffer.CopyRange(0, result, 0, m_buffer.Position);
		return result;
	}

	public override int ReadByte()
	{
		if (!m_readonly)
		{
			throw ArchiveIoException.ForNoReadAccess("MemoryDataStream.TryReadUInt8", Name);
		}
		if (!m_buffer.HasRemaining)
		{
			return -1;
		}
		// Masking maps the signed byte to 0..255, so a stored 0xFF comes back as 255 and cannot be
		// mistaken for the -1 end marker.
		return m_buffer.ReadByte() & 0xFF;
	}

	public override void WriteBuffer(ByteBuffer buffer)
	{
		if (m_readonly)
		{
			throw ArchiveIoException.ForNoWriteAccess("MemoryDataStream.Write", Name);
		}
		int count = buffer.Remaining;
		// Written as Position > Capacity - count rather than Position + count > Capacity so the
		// test cannot overflow int; the grow request is computed in long for the same reason.
		if (m_buffer.Position > m_buffer.Capacity - count)
		{
			GrowCapacity((long)m_buffer.Position + count);
		}
		m_buffer.PutFromBuffer(buffer, -1);
	}

	/// <summary>
	/// Makes room for chunkSize more bytes and returns the live internal buffer, so the caller
	/// writes straight into it at the current position; the reference is invalid once a later write
	/// grows the buffer.
	/// </summary>
	public ByteBuffer WriteChunk(int chunkSize)
	{
		if (m_readonly)
		{
			throw ArchiveIoException.ForNoWriteAccess("MemoryDataStream.WriteChunk", Name);
		}
		if (m_buffer.Position > m_buffer.Capacity - chunkSize)
		{
			GrowCapacity((long)m_buffer.Position + chunkSize);
		}
		return m_buffer;
	}

	public override void WriteInt16(short value)
	{
		if (m_readonly)
		{
			throw ArchiveIoException.ForNoWriteAccess("MemoryDataStream.WriteInt16", Name);
		}
		if (m_buffer.Position > m_buffer.Capacity - 2)
		{
			GrowCapacity(m_buffer.Position + 2L);
		}
		m_buffer.WriteShort(value, Endianness);
	}

	public override void WriteInt32(int value)
	{
		if (m_readonly)
		{
			throw ArchiveIoException.ForNoWriteAccess("MemoryDataStream.WriteInt32", Name);
		}
		if (m_buffer.Position > m_buffer.Capacity - 4)
		{
			GrowCapacity(m_buffer.Position + 4L);
		}
		m_buffer.WriteInt(value, Endianness);
	}

	public override void WriteInt64(long value)
	{
		if (m_readonly)
		{
			throw ArchiveIoException.ForNoWriteAccess("MemoryDataStream.WriteInt64", Name);
		}
		if (m_buffer.Position > m_buffer.Capacity - 8)
		{
			GrowCapacity(m_buffer.Position + 8L);
		}
		m_buffer.WriteLong(value, Endianness);
	}

	public override void WriteByte(sbyte value)
	{
		if (m_readonly)
		{
			throw ArchiveIoException.ForNoWriteAccess("MemoryDataStream.WriteInt8", Name);
		}
		// A single byte fits whenever Position is below Capacity.
		if (m_buffer.Position >= m_buffer.Capacity)
		{
			GrowCapacity(m_buffer.Position + 1L);
		}
		m_buffer.PutByte(value);
	}

	/// <summary>
	/// Disposes the held buffer, including one passed in through FromBuffer; the null check makes a
	/// second release do nothing.
	/// </summary>
	protected override void ReleaseResources()
	{
		if (m_buffer != null)
		{
			m_buffer.Dispose();
			m_buffer = null;
		}
		base.ReleaseResources();
	}

	private MemoryDataStream([Borrowed] ByteBuffer buffer)
	{
		m_buffer = buffer;
		m_readonly = true;
	}

	/// <summary>
	/// Allocates a larger buffer sized by ArrayUtil.UpsizeArraySize from the current capacity and
	/// the request, copies the whole old capacity, carries the position over and disposes the old
	/// buffer. Only the position is carried, which fits write mode, the only mode that reaches
	/// here.
	/// </summary>
	private void GrowCapacity(long desiredCapacity)
	{
		ByteBuffer byteBuffer = ByteBuffer.Allocate(ArrayUtil.UpsizeArraySize(m_buffer.Capacity, desiredCapacity, 5, 4));
		m_buffer.CopyRange(0, byteBuffer, 0, m_buffer.Capacity);
		byteBuffer.Position = m_buffer.Position;
		m_buffer.Dispose();
		m_buffer = byteBuffer;
	}
}

/// <summary>
/// Pool factory that creates streams of a fixed initial size and resets each one to empty write
/// mode when it is taken.
/// </summary>
internal sealed class MemoryDataStreamFactory : ObjectFactory<MemoryDataStream>
{
	private readonly int m_initialSize;

	public override MemoryDataStream Create()
	{
		return new MemoryDataStream(m_initialSize);
	}

	public override void OnTaken(MemoryDataStream stream)
	{
		stream.EnsureCapacity(0);
	}

	internal MemoryDataStreamFactory(int initialSize)
	{
		m_initialSize = initialSize;
	}
}

/// <summary>
/// In-memory character stream over a growable char array, written first and read after
/// SwitchToRead.
/// </summary>
internal sealed class MemoryTextStream : TextStreamBase
{
	private char[] m_charBuf;

	/// <summary>
	/// Number of characters written, which is also the end of readable data.
	/// </summary>
	private int m_charCount;

	/// <summary>
	/// Write cursor in write mode, where it always equals m_charCount, and read cursor after
	/// SwitchToRead.
	/// </summary>
	private int m_position;

	private bool m_readable;

	public override bool CanRead => m_readable;

	public override bool CanWrite => !m_readable;

	public override FilePath Kind => FilePath.Empty;

	[Configure]
	[Factory]
	public static MemoryTextStream FromString(string text)
	{
		return FromStringRange(text, 0, text.Length);
	}

	/// <summary>
	/// Builds a read-mode stream holding textLength characters of text starting at textOffset; an
	/// ArchiveIoException is reported as impossible and null is returned.
	/// </summary>
	[Configure]
	[Factory]
	public static MemoryTextStream FromStringRange(string text, int textOffset, int textLength)
	{
		MemoryTextStream memoryTextStream = new MemoryTextStream(textLength);
		try
		{
			memoryTextStream.Write(text, textOffset, textLength);
			memoryTextStream.SwitchToRead();
		}
		catch (ArchiveIoException problem)
		{
			TinmanException.ReportImpossible("MemoryTextStream.For", problem);
			return null;
		}
		return memoryTextStream;
	}

	public MemoryTextStream(long charCapacity = 1024)
	{
		m_charBuf = new char[Math.Max(12L, charCapacity)];
	}

	/// <summary>
	/// Throws if already readable and moves the cursor back to the first character written; no
	/// method returns the stream to write mode.
	/// </summary>
	public MemoryTextStream SwitchToRead()
	{
		ArchiveIoException.ThrowIfCannotWrite(this);
		m_position = 0;
		m_readable = true;
		return this;
	}

	public override void Flush()
	{
	}

	/// <summary>
	/// Returns the unread remainder straight from the array and disposes the stream even when the
	/// read check throws.
	/// </summary>
	public override string ReadToEnd()
	{
		try
		{
			ArchiveIoException.ThrowIfCannotRead(this);
			return StringUtil.CreateFrom(m_charBuf, m_position, m_charCount - m_position);
		}
		finally
		{
			Dispose();
		}
	}

	public override void Skip(long count)
	{
		ArchiveIoException.ThrowIfCannotRead(this);
		if ((long)m_position + count > m_charCount)
		{
			throw ArchiveIoException.FromKind("MemoryTextStream.Skip", Kind, FileErrorCode.EndOfStream);
		}
		m_position = (int)((long)m_position + count);
	}

	/// <summary>
	/// In read mode this gives the unread remainder; in write mode it gives everything written,
	/// which is how TextStreamBase.ReadToEnd collects its temporary target.
	/// </summary>
	public override string ToString()
	{
		if (m_readable)
		{
			return StringUtil.CreateFrom(m_charBuf, m_position, m_charCount - m_position);
		}
		return StringUtil.CreateFrom(m_charBuf, 0, m_position);
	}

	public override int ReadChar()
	{
		ArchiveIoException.ThrowIfCannotRead(this);
		if (m_position == m_charCount)
		{
			return -1;
		}
		return m_charBuf[m_position++];
	}

	public override void Write(string chars, int charsOffset, int charsCount)
	{
		ArchiveIoException.ThrowIfCannotWrite(this);
		// Overflow-safe form of m_charCount + charsCount > capacity; EnsureCapacity always
		// reallocates, so it is called only when room is short.
		if (m_charCount > m_charBuf.Length - charsCount)
		{
			EnsureCapacity((long)m_charCount + charsCount);
		}
		m_charCount += charsCount;
		for (int i = 0; i < charsCount; i++)
		{
			m_charBuf[m_position++] = chars[charsOffset + i];
		}
	}

	public override void Write(char[] chars, int charsOffset, int charsCount)
	{
		ArchiveIoException.ThrowIfCannotWrite(this);
		if (m_charCount > m_charBuf.Length - charsCount)
		{
			EnsureCapacity((long)m_charCount + charsCount);
		}
		m_charCount += charsCount;
		Array.Copy(chars, charsOffset, m_charBuf, m_position, charsCount);
		m_position += charsCount;
	}

	public override void WriteChar(char c)
	{
		ArchiveIoException.ThrowIfCannotWrite(this);
		if (m_charCount >= m_charBuf.Length)
		{
			EnsureCapacity(m_charCount + 1L);
		}
		m_charCount++;
		m_charBuf[m_position++] = c;
	}

	protected override void ReleaseResources()
	{
		m_charBuf = null;
		base.ReleaseResources();
	}

	protected override int ReadBlock(char[] chars, int charsOffset, int charsCount)
	{
		ArchiveIoException.ThrowIfCannotRead(this);
		int count = Math.Min(charsCount, m_charCount - m_position);
		if (count > 0)
		{
			Array.Copy(m_charBuf, m_position, chars, charsOffset, count);
			m_position += count;
		}
		return count;
	}

	/// <summary>
	/// Replaces the array with a larger one sized by ArrayUtil.UpsizeArraySize and copies all old
	/// contents; callers check the need first.
	/// </summary>
	private void EnsureCapacity(long requiredCapacity)
	{
		char[] array = new char[ArrayUtil.UpsizeArraySize(m_charBuf.Length, requiredCapacity, 5, 4)];
		Array.Copy(m_charBuf, 0, array, 0, m_charBuf.Length);
		m_charBuf = array;
	}
}

/// <summary>
/// Base for streams that can only be read: both write methods go through ThrowIfCannotWriteStream
/// with CanWrite fixed to false, and flushing does nothing.
/// </summary>
internal abstract class ReadonlyDataStreamBase : DataStreamBase
{
	public sealed override bool CanRead => true;

	public sealed override bool CanWrite => false;

	public sealed override void FlushOutput()
	{
	}

	public sealed override void WriteBuffer(ByteBuffer buffer)
	{
		ArchiveIoException.ThrowIfCannotWriteStream(this);
	}

	public sealed override void WriteByte(sbyte value)
	{
		ArchiveIoException.ThrowIfCannotWriteStream(this);
	}

	protected ReadonlyDataStreamBase()
	{
	}
}

/// <summary>
/// Shared text-stream behaviour built on the abstract primitives: bulk reads, piping, checked
/// single reads and ReadToEnd. Pipe stops at the first ReadBlock result of 0, so subclasses must
/// return 0 only at end of data.
/// </summary>
internal abstract class TextStreamBase : DisposableBase, Base85Encoding
{
	public abstract bool CanRead { get; }

	public abstract bool CanWrite { get; }

	public abstract FilePath Kind { get; }

	public abstract void Flush();

	public abstract void Skip(long count);

	public abstract int ReadChar();

	public abstract void Write(string chars, int charsOffset, int charsCount);

	public abstract void Write(char[] chars, int charsOffset, int charsCount);

	public abstract void WriteChar(char c);

	protected abstract int ReadBlock(char[] chars, int charsOffset, int charsCount);

	public virtual TextEncoding Encoding => null;

	public Base85Encoding Clone()
	{
		return (Base85Encoding)TryAcquire();
	}

	/// <summary>
	/// Despite the parameter name, data flows from source into this stream.
	/// </summary>
	public virtual void CopyTo(Base85Encoding source)
	{
		source.Pipe(this);
	}

	/// <summary>
	/// Copies in blocks of up to 1024 characters until a read returns 0; target is neither flushed
	/// nor disposed.
	/// </summary>
	public virtual void Pipe(Base85Encoding target)
	{
		char[] buffer = new char[1024];
		while (true)
		{
			int count;
			if ((count = Read(buffer, 0, -1)) == 0)
			{
				break;
			}
			target.Write(buffer, 0, count);
		}
	}

	/// <summary>
	/// A negative charsCount means fill the array from charsOffset to its end; a 1024-char array
	/// with offset 24 asks for 1000.
	/// </summary>
	public int Read(char[] chars, int charsOffset = 0, int charsCount = -1)
	{
		if (charsCount < 0)
		{
			charsCount = chars.Length - charsOffset;
		}
		return ReadBlock(chars, charsOffset, charsCount);
	}

	/// <summary>
	/// Turns the -1 end marker of ReadChar into an EndOfStream exception.
	/// </summary>
	public virtual char ReadCharChecked()
	{
		int c = ReadChar();
		if (c == -1)
		{
			throw ArchiveIoException.FromKind("TextStreamBase.ReadChar", Kind, FileErrorCode.EndOfStream);
		}
		return (char)c;
	}

	/// <summary>
	/// Collects the rest of the stream into a temporary MemoryTextStream that starts at 65536
	/// characters and grows, returns its contents, then disposes both the temporary and this
	/// stream.
	/// </summary>
	public virtual string ReadToEnd()
	{
		try
		{
			MemoryTextStream target = new MemoryTextStream(65536L);
			try
			{
				Pipe(target);
				return target.ToString();
			}
			finally
			{
				target.Dispose();
			}
		}
		finally
		{
			Dispose();
		}
	}

	public void Write(string chars)
	{
		Write(chars, 0, chars.Length);
	}

	public void Write(char[] chars)
	{
		Write(chars, 0, chars.Length);
	}

	protected TextStreamBase()
		: base(false)
	{
	}
}

/// <summary>
/// Text view of a BinaryStream that converts each character through a TextEncoding.
/// </summary>
internal sealed class EncodedTextStream : TextStreamBase
{
	private TextEncoding m_encoding;

	/// <summary>
	/// Set only for Windows1252; then ReadChar and Skip work on raw bytes of the stream, while
	/// ReadBlock and all writes still go through the encoding.
	/// </summary>
	private readonly bool m_singleByte;

	[Borrowed]
	private BinaryStream m_stream;

	public override bool CanRead => m_stream.CanRead;

	public override bool CanWrite => m_stream.CanWrite;

	public override TextEncoding Encoding => m_encoding;

	public override FilePath Kind => m_stream.Name;

	public override void Flush()
	{
		m_stream.FlushOutput();
	}

	/// <summary>
	/// In the encoded path skipping stops quietly at end of data; in the single-byte path the
	/// stream's own Skip decides what happens past the end.
	/// </summary>
	public override void Skip(long count)
	{
		if (m_singleByte)
		{
			m_stream.Skip(count);
			return;
		}
		while (count-- > 0)
		{
			if (m_encoding.ReadCharFromStream(m_stream) == -1)
			{
				break;
			}
		}
	}

	public override int ReadChar()
	{
		if (m_singleByte)
		{
			// Returns the stream's ReadByte result unchanged as the character code.
			return m_stream.ReadByte();
		}
		return m_encoding.ReadCharFromStream(m_stream);
	}

	public override void Write(string chars, int charsOffset, int charsCount)
	{
		for (int i = 0; i < charsCount; i++)
		{
			m_encoding.WriteCharToStream(chars[charsOffset + i], m_stream);
		}
	}

	public override void Write(char[] chars, int charsOffset, int charsCount)
	{
		for (int i = 0; i < charsCount; i++)
		{
			m_encoding.WriteCharToStream(chars[charsOffset + i], m_stream);
		}
	}

	public override void WriteChar(char c)
	{
		m_encoding.WriteCharToStream(c, m_stream);
	}

	/// <summary>
	/// Disposes the wrapped stream as well, so closing the text view closes the byte stream.
	/// </summary>
	protected override void ReleaseResources()
	{
		if (m_stream != null)
		{
			m_stream.Dispose();
			m_stream = null;
		}
		m_encoding = null;
		base.ReleaseResources();
	}

	/// <summary>
	/// Reads character by character and returns how many were read before end of data, which may be
	/// fewer than charsCount.
	/// </summary>
	protected override int ReadBlock(char[] chars, int charsOffset, int charsCount)
	{
		for (int i = 0; i < charsCount; i++)
		{
			int c;
			if ((c = m_encoding.ReadCharFromStream(m_stream)) == -1)
			{
				return i;
			}
			chars[charsOffset + i] = (char)c;
		}
		return charsCount;
	}

	internal EncodedTextStream([Borrowed] BinaryStream stream, TextEncoding encoding)
	{
		m_stream = stream;
		m_encoding = encoding;
		// Compared with == against SingleByteEncoding.Windows1252.
		m_singleByte = encoding == SingleByteEncoding.Windows1252;
	}
}

/// <summary>
/// Base for streams that can only be written; both read methods always throw.
/// </summary>
internal abstract class WriteonlyDataStreamBase : DataStreamBase
{
	public sealed override bool CanRead => false;

	public sealed override bool CanWrite => true;

	public sealed override int ReadInto(ByteBuffer buffer)
	{
		throw ArchiveIoException.ForNoReadAccess("WriteonlyDataStreamBase.Read", Name);
	}

	public sealed override int ReadByte()
	{
		throw ArchiveIoException.ForNoReadAccess("WriteonlyDataStreamBase.TryReadUInt8", Name);
	}

	protected WriteonlyDataStreamBase()
	{
	}
}

/// <summary>
/// TCP connection that moves whole caller buffers through a pinned 65536-byte array, which the
/// socket reads and writes and which m_buffer views as a ByteBuffer over the same memory.
/// </summary>
[ApiId("0F21A329-F214-44AA-BF94-52DBC6111D0F")]
internal sealed class SocketConnection : DisposableBase, IConnection
{
	private SocketEndpoint m_endpoint;

	private byte[] m_bufferBytes;

	private ByteBuffer m_buffer;

	/// <summary>
	/// Pins m_bufferBytes so the address given to m_buffer stays valid until ReleaseResources frees
	/// it.
	/// </summary>
	private GCHandle m_bufferHandle;

	private System.Net.Sockets.Socket m_socket;

	public IEndpoint Endpoint => m_endpoint;

	/// <summary>
	/// Fills every remaining byte of bytes or returns false: the socket is read into the staging
	/// array until a chunk of up to 65536 bytes is complete, then the chunk is copied into bytes,
	/// so 150000 bytes arrive as 65536, 65536 and 18928. False means the peer closed (Receive
	/// returned 0), the socket was disposed or a disconnect error occurred; earlier chunks may
	/// already have been copied. Other failures become network errors.
	/// </summary>
	public bool Receive([Skip] ByteBuffer bytes)
	{
		int remaining = bytes.Remaining;
		try
		{
			while (remaining > 0)
			{
				int received = 0;
				int chunk = Math.Min(remaining, m_buffer.Capacity);
				int pending;
				while ((pending = chunk - received) > 0)
				{
					int count = m_socket.Receive(m_bufferBytes, received, pending, System.Net.Sockets.SocketFlags.None);
					if (count == 0)
					{
						return false;
					}
					received += count;
				}
				// Rewind because each chunk was received at offset 0 of the shared array.
				m_buffer.Rewind().PutBuffer(bytes, chunk);
				remaining -= chunk;
			}
		}
		catch (ObjectDisposedException)
		{
			return false;
		}
		catch (System.Net.Sockets.SocketException ex)
		{
			if (SocketEndpoint.IsDisconnectError(ex.SocketErrorCode))
			{
				return false;
			}
			throw ArchiveIoException.ForNetworkError("SocketConnection.Receive", ex.Message);
		}
		catch (Exception ex2)
		{
			throw ArchiveIoException.ForNetworkError("SocketConnection.Receive", ex2.Message);
		}
		return true;
	}

	/// <summary>
	/// Sends every remaining byte of bytes, staging up to 65536 at a time and calling Socket.Send
	/// until each chunk is out, since one call may send fewer bytes than asked. Returns false on
	/// disposal or disconnect errors; other failures become network errors.
	/// </summary>
	public bool Send([Skip] ByteBuffer bytes)
	{
		int remaining = bytes.Remaining;
		try
		{
			while (remaining > 0)
			{
				int sent = 0;
				int chunk = Math.Min(remaining, m_buffer.Capacity);
				bytes.PutBuffer(m_buffer.Rewind(), chunk);
				int pending;
				while ((pending = chunk - sent) > 0)
				{
					sent += m_socket.Send(m_bufferBytes, sent, pending, System.Net.Sockets.SocketFlags.None);
				}
				remaining -= chunk;
			}
		}
		catch (ObjectDisposedException)
		{
			return false;
		}
		catch (System.Net.Sockets.SocketException ex)
		{
			if (SocketEndpoint.IsDisconnectError(ex.SocketErrorCode))
			{
				return false;
			}
			throw ArchiveIoException.ForNetworkError("SocketConnection.Send", ex.Message);
		}
		catch (Exception ex2)
		{
			throw ArchiveIoException.ForNetworkError("SocketConnection.Send", ex2.Message);
		}
		return true;
	}

	protected override void ReleaseResources()
	{
		m_endpoint = null;
		if (m_socket != null)
		{
			m_socket.Close();
			m_socket = null;
		}
		if (m_buffer != null)
		{
			m_bufferHandle.Free();
			m_buffer.Dispose();
			m_buffer = null;
		}
		m_bufferBytes = null;
		base.ReleaseResources();
	}

	/// <summary>
	/// Wraps a socket taken from HandleTable, as SocketServer.Accept produces; Endpoint records the
	/// socket's local address and port. Any failure disposes the partly built object and rethrows,
	/// with setup errors converted to network errors.
	/// </summary>
	internal SocketConnection([Skip] IntPtr handle)
		: base(false)
	{
		try
		{
			string host;
			int port;
			try
			{
				m_socket = HandleTable.FromHandle<System.Net.Sockets.Socket>(handle, true);
				System.Net.IPEndPoint iPEndPoint = (System.Net.IPEndPoint)m_socket.LocalEndPoint;
				host = iPEndPoint.Address.ToString();
				port = iPEndPoint.Port;
				AllocateBuffer();
			}
			catch (Exception ex)
			{
				throw ArchiveIoException.ForNetworkError("SocketConnection.SocketConnection", ex.Message);
			}
			m_endpoint = new SocketEndpoint(host, port);
		}
		catch (Exception)
		{
			Dispose();
			throw;
		}
	}

	/// <summary>
	/// Opens an IPv4 TCP connection to the endpoint; the blocking connect is bracketed by
	/// TaskPool.BeginWork and EndWork, and EndWork runs even on failure, after which the object is
	/// disposed and a network error is thrown.
	/// </summary>
	internal SocketConnection([Skip] SocketEndpoint endpoint)
		: base(false)
	{
		try
		{
			m_endpoint = endpoint;
			TaskPool.BeginWork();
			try
			{
				m_socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
				m_socket.Connect(endpoint.Host, endpoint.Port);
				AllocateBuffer();
			}
			catch (Exception ex)
			{
				throw ArchiveIoException.ForNetworkError("SocketConnection.SocketConnection", ex.Message);
			}
			finally
			{
				TaskPool.EndWork();
			}
		}
		catch (Exception)
		{
			Dispose();
			throw;
		}
	}

	/// <summary>
	/// Allocates the 65536-byte array, pins it and creates a ByteBuffer over its address, so socket
	/// calls on the array and ByteBuffer copies see the same bytes.
	/// </summary>
	private void AllocateBuffer()
	{
		m_bufferBytes = new byte[65536];
		m_bufferHandle = GCHandle.Alloc(m_bufferBytes, GCHandleType.Pinned);
		m_buffer = ByteBuffer.AllocateNative(65536, m_bufferHandle.AddrOfPinnedObject());
	}
}

/// <summary>
/// Host and port pair that can open a client connection to itself or a listening server on itself.
/// </summary>
[ApiId("EDB5DF41-EA9A-4408-B2FC-FED17E3D7BAE")]
internal sealed class SocketEndpoint : IEndpoint
{
	private readonly string m_host;

	private readonly int m_port;

	public string Host => m_host;

	public int Port => m_port;

	public SocketEndpoint(string host, int port)
	{
		m_host = host;
		m_port = port;
	}

	public IListener CreateListener()
	{
		return new SocketServer(this);
	}

	public IConnection Connect()
	{
		return new SocketConnection(this);
	}

	/// <summary>
	/// Fills the two # placeholders of "#:#" with host and port.
	/// </summary>
	public override string ToString()
	{
		return TextBuilder.CreateEncoder("#:#").Arg(m_host, null).Format(m_port, NumberStyle.Default);
	}

	/// <summary>
	/// Socket errors that mean the connection is gone; callers turn them into a false or null
	/// result instead of an exception.
	/// </summary>
	internal static bool IsDisconnectError(System.Net.Sockets.SocketError errorCode)
	{
		switch (errorCode)
		{
		case System.Net.Sockets.SocketError.Interrupted:
		case System.Net.Sockets.SocketError.ConnectionAborted:
		case System.Net.Sockets.SocketError.ConnectionReset:
		case System.Net.Sockets.SocketError.Shutdown:
		case System.Net.Sockets.SocketError.Disconnecting:
			return true;
		default:
			return false;
		}
	}
}

/// <summary>
/// TCP listener bound to one endpoint that hands out a SocketConnection for each accepted client.
/// </summary>
[ApiId("5F307D1F-7253-46EA-89AE-20A78258234A")]
internal sealed class SocketServer : DisposableBase, IListener
{
	private SocketEndpoint m_endpoint;

	private System.Net.Sockets.Socket m_socket;

	public IEndpoint Endpoint => m_endpoint;

	/// <summary>
	/// Returns null when StateExtensions.IsStarted reports false, the socket was closed or a
	/// disconnect error occurs; the blocking accept is bracketed by TaskPool.BeginWork and EndWork.
	/// The accepted socket passes through HandleTable to the handle constructor of
	/// SocketConnection.
	/// </summary>
	public IConnection Accept()
	{
		if (!StateExtensions.IsStarted(this))
		{
			return null;
		}
		TaskPool.BeginWork();
		IntPtr handle;
		try
		{
			handle = HandleTable.ToHandle(m_socket.Accept());
		}
		catch (ObjectDisposedException)
		{
			return null;
		}
		catch (System.Net.Sockets.SocketException ex)
		{
			if (SocketEndpoint.IsDisconnectError(ex.SocketErrorCode))
			{
				return null;
			}
			throw ArchiveIoException.ForNetworkError("SocketServer.Accept", ex.Message);
		}
		catch (Exception ex2)
		{
			throw ArchiveIoException.ForNetworkError("SocketServer.Accept", ex2.Message);
		}
		finally
		{
			TaskPool.EndWork();
		}
		return new SocketConnection(handle);
	}

	protected override void ReleaseResources()
	{
		m_endpoint = null;
		if (m_socket != null)
		{
			m_socket.Close();
			m_socket = null;
		}
		base.ReleaseResources();
	}

	internal SocketServer([Skip] SocketEndpoint endpoint)
		: base(false)
	{
		try
		{
			m_endpoint = endpoint;
			try
			{
				System.Net.IPAddress address;
				// A host that is not an IP literal is resolved by DNS and its first IPv4 address
				// is used; with none, address stays null, the IPEndPoint constructor throws and
				// that surfaces as a network error.
				if (!System.Net.IPAddress.TryParse(endpoint.Host, out address))
				{
					foreach (System.Net.IPAddress candidate in System.Net.Dns.GetHostEntry(endpoint.Host).AddressList)
					{
						if (candidate.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
						{
							address = candidate;
							break;
						}
					}
				}
				m_socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
				m_socket.Bind(new System.Net.IPEndPoint(address, endpoint.Port));
				// Allows up to 16 pending connections in the accept queue.
				m_socket.Listen(16);
			}
			catch (Exception ex)
			{
				throw ArchiveIoException.ForNetworkError("SocketServer.SocketServer", ex.Message);
			}
		}
		catch (Exception)
		{
			Dispose();
			throw;
		}
	}
}

/// <summary>
/// Default serializable object: reports one child and a total equal to ChildCount, decodes by
/// returning itself without reading and encodes nothing; subclasses override what they need.
/// </summary>
internal abstract class SerializableBase : ISerializable
{
	private readonly ReadContext m_schema;

	public ReadContext Schema => m_schema;

	public virtual int ChildCount => 1;

	public virtual int TotalCount => ChildCount;

	[Hook]
	public virtual ISerializable Decode(int version, BinaryStream2 stream)
	{
		return this;
	}

	[Hook]
	public virtual void Encode(int version, BinaryStream2 stream)
	{
	}

	protected SerializableBase(ReadContext schema)
	{
		m_schema = schema;
	}
}

/// <summary>
/// Disposable counterpart of SerializableBase with the same defaults; releasing it drops the schema
/// reference.
/// </summary>
internal abstract class ElementBase : DisposableBase, ISerializable
{
	private ReadContext m_schema;

	public ReadContext Schema => m_schema;

	public virtual int ChildCount => 1;

	public virtual int TotalCount => ChildCount;

	public virtual ISerializable Decode(int version, BinaryStream2 stream)
	{
		return this;
	}

	public virtual void Encode(int version, BinaryStream2 stream)
	{
	}

	protected ElementBase(ReadContext schema)
		: base(false)
	{
		m_schema = schema;
	}

	protected override void ReleaseResources()
	{
		m_schema = null;
		base.ReleaseResources();
	}
}

/// <summary>
/// Reads and writes sequences of serializable objects as an Int32 count followed by each object,
/// with -1 as the count for null.
/// </summary>
internal static class ArrayCodec<T> where T : class, ISerializable
{
	/// <summary>
	/// Returns null for a count of -1 and an empty array for 0 or any other negative count; each
	/// object is cast to T, so a different stored type throws InvalidCastException.
	/// </summary>
	[Configure]
	public static T[] ReadArray(BinaryStream2 stream)
	{
		int count = stream.ReadInt32();
		if (count == -1)
		{
			return null;
		}
		List<T> items = new List<T>();
		for (int i = 0; i < count; i++)
		{
			items.Add((T)stream.ReadObject());
		}
		return items.ToArray();
	}

	/// <summary>
	/// Clears the list first, so a stored null sequence leaves it empty, exactly like a stored
	/// empty one.
	/// </summary>
	public static void ReadInto(BinaryStream2 stream, IMutableList<T> list)
	{
		list.Clear();
		int count = stream.ReadInt32();
		if (count == -1)
		{
			return;
		}
		for (int i = 0; i < count; i++)
		{
			list.Add((T)stream.ReadObject());
		}
	}

	public static void WriteArray(BinaryStream2 stream, T[] items)
	{
		if (items == null)
		{
			stream.WriteInt32(-1);
			return;
		}
		stream.WriteInt32(items.Length);
		foreach (T item in items)
		{
			stream.WriteObject(item);
		}
	}

	/// <summary>
	/// Same layout as WriteArray, so ReadArray and ReadInto can read either.
	/// </summary>
	public static void WriteList(BinaryStream2 stream, ISequence<T> items)
	{
		if (items == null)
		{
			stream.WriteInt32(-1);
			return;
		}
		stream.WriteInt32(items.Length);
		foreach (T item in items)
		{
			stream.WriteObject(item);
		}
	}
}
