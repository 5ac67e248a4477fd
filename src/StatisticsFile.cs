/// <summary>
/// Wraps another file handle for a VirtualFileSystem, forwarding each operation to it while
/// counting requested read and write bytes and recording the last access time. Construction
/// registers the wrapper with the file system, and ReleaseResources unregisters it before disposing
/// the wrapped handle.
/// </summary>
internal sealed class StatisticsFile : FileBase
{
	long       readBytes;
	long       writtenBytes;
	[ Borrowed ] FileHandle     stream;
	VirtualFileSystem       filesystem;
	readonly bool      isHttp;
	long       lastAccess;
	FilePath       uri;

	// FileBase
	public override bool CanWrite => stream.CanWrite;

	public override bool IsMemoryBacked => stream.IsMemoryBacked;

	public override bool IsFixedSize => stream.IsFixedSize;

	public override FilePath Path => uri;

	public override void Flush() => stream.Flush();

	/// <internalonly/>
	public override long GetLength() => stream.GetLength();

	/// <internalonly/>
	public override long GetTimestamp() => stream.GetTimestamp();

	/// <internalonly/>
	public override int Read( long position, ByteBuffer buffer, int offset = -1, int count = -1 )
	{
		offset     =  FileBase.ResolveOffset( buffer, offset );
		count      =  FileBase.ResolveLength( buffer, count );
		// The requested count is added before the read, so it is counted even when the read fails
		// or returns fewer bytes.
		readBytes += count;
		lastAccess = Clock.Now;
		return stream.Read( position, buffer, offset, count );
	}

	/// <internalonly/>
	public override void SetLength( long length )
	{
		// IO
		ArchiveIoException.ThrowIfCannotWrite( this );
		stream.SetLength( length );
	}

	/// <internalonly/>
	public override void SetTimestamp( long value ) => stream.SetTimestamp( value );

	/// <internalonly/>
	public override void Write( long position, ByteBuffer buffer, int offset = -1, int count = -1 )
	{
		// IO
		ArchiveIoException.ThrowIfCannotWrite( this );
		writtenBytes += count;
		lastAccess   =  Clock.Now;
		stream.Write( position, buffer, offset, count );
	}

	/// <internalonly/>
	protected override void ReleaseResources()
	{
		// Unregistering first means the file system stops tracking this wrapper before its handle
		// is disposed; nulling both fields makes a repeated release do nothing.
		if ( filesystem != null )
		{
			filesystem.UnregisterOpenFile( this );
			filesystem = null;
		}

		if ( stream != null )
		{
			stream.Dispose();
			stream = null;
		}

		uri = null;
		base.ReleaseResources();
	}

	/// <internalonly/>
	internal StatisticsFile( VirtualFileSystem fs, [ Borrowed ] FileHandle file, FilePath path )
	{
		filesystem = fs;
		stream     = file;
		uri        = path;
		lastAccess = Clock.Now;
		isHttp     = HttpFileSystem.Instance.CanHandle( file.Path );
		// Registration happens last, after every field is set, so the file system never sees a
		// half-built wrapper.
		fs.RegisterOpenFile( this );
	}
}
