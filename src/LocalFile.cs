/*
 * Gives random-access reads and writes on one local disk file through three back ends, chosen at
 * each call by PlatformInfo: a native descriptor on Posix, a native handle on the Windows API, and
 * otherwise an async FileStream. The constructor opens the file according to the creation mode in
 * the flags and keeps a FileInfo for length and timestamp queries. Every I/O method brackets its
 * work with TaskPool.BeginWork and EndWork in try/finally and wraps failures in
 * ArchiveIoException. ReleaseResources closes the handle or stream, writes back any timestamp
 * given to SetTimestamp, and deletes Temporary files.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

[ ApiId( "C72ED4F5-670E-42C0-8014-ABFE0EAE1F07" ) ]
internal sealed class LocalFile : FileBase
{
	/// <summary>
	/// Path given to the constructor; it is kept until ReleaseResources, which needs it to delete a
	/// Temporary file before clearing it.
	/// </summary>
	[ Skip ] FilePath     uri;
	readonly                bool          readOnly;
	readonly                bool          deleteOnClose;
	/// <summary>
	/// Milliseconds value set by SetTimestamp, or Int64.MinValue when none was set; GetTimestamp
	/// returns it directly and Internal_DisposeFileHandle writes it to the file on close.
	/// </summary>
	long                  timestamp;
	/// <summary>
	/// Used for GetLength, GetTimestamp and the timestamp write on close; each query calls Refresh
	/// first so stale cached metadata is not returned.
	/// </summary>
	System.IO.FileInfo    file;
	/// <summary>
	/// Native descriptor (cast to int on Posix) or Windows handle; -1 on the stream fallback, and
	/// IntPtr.Zero once closed.
	/// </summary>
	IntPtr                handle;
	/// <summary>
	/// Set only on the fallback path; it is also the lock object that keeps a Position assignment
	/// paired with the read or write that follows it.
	/// </summary>
	[ Borrowed ] FileStream   stream;

	// FileBase
	public override      bool CanWrite => !readOnly;
	public override      bool IsMemoryBacked => false;
	/// <summary>
	/// True only for Temporary files, because it mirrors deleteOnClose.
	/// </summary>
	public override      bool IsFixedSize => deleteOnClose;
	public override FilePath Path => uri;
	public override void Flush()
	{
		// A read-only file has nothing to flush, so this returns without error.
		if ( !CanWrite ) return;
		TaskPool.BeginWork();
		try
		{
			if ( PlatformInfo.IsPosix )
			{
				if ( NativeMethods2.FSync( (int)handle ) != 0 )
					throw ArchiveIoException.FromLastError( "LocalFile.Flush", uri );
			}
			else if ( PlatformInfo.IsWindowsApi )
			{
				if ( !NativeMethods2.FlushFileBuffers( handle ) )
					throw ArchiveIoException.FromLastError( "LocalFile.Flush", uri );
			}
			else
				try
				{
					lock ( stream )
						stream.Flush( true );
				}
				catch ( Exception ex )
				{
					throw ArchiveIoException.FromException( "LocalFile.Flush", uri, ex );
				}
		}
		finally { TaskPool.EndWork(); }
	}

	/// <internalonly/>
	public override long GetLength()
	{
		TaskPool.BeginWork();
		try
		{
			// Refresh drops the FileInfo's cached length so data written through the handle is
			// counted.
			file.Refresh();
			return file.Length;
		}
		catch ( Exception ex )
		{
			throw ArchiveIoException.FromException( "LocalFile.GetLength", uri, ex );
		}
		finally { TaskPool.EndWork(); }
	}

	/// <internalonly/>
	public override long GetTimestamp()
	{
		// A value from SetTimestamp wins over the file's own time, so callers see the time that
		// will be written on close.
		if ( timestamp != Int64.MinValue )
			return timestamp;

		TaskPool.BeginWork();
		try
		{
			file.Refresh();
			// Converts 100-nanosecond ticks to milliseconds: the fixed offset is subtracted first
			// and the difference divided by 10000, so a time 25,000 ticks past the offset yields 2
			// after integer division.
			return ( file.LastWriteTimeUtc.Ticks - 621355968000000000L ) / 10000L;
		}
		catch ( Exception ex )
		{
			throw ArchiveIoException.FromException( "LocalFile.GetTimestamp", uri, ex );
		}
		finally { TaskPool.EndWork(); }
	}

	/// <internalonly/>
	public override int Read( long position, ByteBuffer buffer, int offset = -1, int count = -1 )
	{
		// IO
		ArchiveIoException.ThrowIfCannotRead( this );
		// After resolving, offset and count describe the byte range inside buffer; a zero count
		// returns before any I/O or TaskPool call.
		offset = FileBase.ResolveOffset( buffer, offset );
		count  = FileBase.ResolveLength( buffer, count );
		if ( count == 0 ) return 0;
		TaskPool.BeginWork();
		try
		{
			// from is kept so the result can be measured from the start of the range; end advances
			// as bytes arrive and to marks the end of the range.
			IntPtr from = buffer.Address;
			IntPtr end  = from + offset;
			IntPtr to   = end  + count;
			if ( PlatformInfo.IsPosix )
			{
				// A positional read may return fewer bytes than asked, so this loops; a 0 return
				// means end of file and stops early. For count 100 with 40 bytes left, the first
				// call returns 40, the next 0, and Read returns 40.
				while ( end != to )
				{
					int read;
					if ( ( read = (int)NativeMethods2.PRead64( (int)handle, end, (IntPtr)( to.ToInt64() - end.ToInt64() ), position ) ) < 0 )
						throw ArchiveIoException.FromLastError( "LocalFile.Read", uri );
					if ( read == 0 ) break;
					end      += read;
					position += read;
				}
			}
			else if ( PlatformInfo.IsWindowsApi )
			{
				// The overlapped structure carries the file offset, which is advanced after each
				// partial read.
				var ovl = default( NativeMethods2.Overlapped );
				ovl.Offset = position;
				while ( end != to )
				{
					if ( !NativeMethods2.ReadFile( handle, end, (int)( to.ToInt64() - end.ToInt64() ), out int read, ref ovl ) )
					{
						var err = Marshal.GetLastWin32Error();
						// These two error codes end the loop as end of file does, instead of
						// raising an error, so the bytes read so far are returned.
						if ( err == 0 || err == 38 ) break;
						throw ArchiveIoException.FromErrorCode( "LocalFile.Read", uri, err );
					}
					if ( read <= 0 ) break;
					end        += read;
					ovl.Offset += read;
				}
			}
			else
				try
				{
					// The fallback issues one ReadAsync without looping, so it may return fewer
					// bytes than count.
					Task<int> task;
					// Position and the start of the read happen under one lock so another thread
					// cannot move the position in between.
					lock ( stream )
					{
						stream.Position = position;
						task            =  stream.ReadAsync( buffer.backingArray, offset, count );
					}

					// Wait blocks this thread; a faulted read surfaces through Wait and is wrapped
					// by the catch below.
					task.Wait();
					end += task.Result;
				}
				catch ( Exception ex )
				{
					throw ArchiveIoException.FromException( "LocalFile.Read", uri, ex );
				}

			// Bytes read equal how far end moved from the start of the range, which can be less
			// than count at end of file.
			return (int)( end.ToInt64() - ( from + offset ).ToInt64() );
		}
		finally { TaskPool.EndWork(); }
	}

	/// <internalonly/>
	public override void SetLength( long length )
	{
		// IO
		ArchiveIoException.ThrowIfCannotWrite( this );
		TaskPool.BeginWork();
		try
		{
			if ( PlatformInfo.IsPosix )
			{
				if ( NativeMethods2.FTruncate64( (int)handle, length ) != 0 )
					throw ArchiveIoException.FromLastError( "LocalFile.SetLength", uri );
			}
			else if ( PlatformInfo.IsWindowsApi )
			{
				// On Windows the file pointer is moved to length first, then SetEndOfFile cuts or
				// extends the file at that point.
				if ( !NativeMethods2.SetFilePointerEx( handle, length, out long pos, 0 ) )
					throw ArchiveIoException.FromLastError( "LocalFile.SetLength", uri );
				if ( !NativeMethods2.SetEndOfFile( handle ) )
					throw ArchiveIoException.FromLastError( "LocalFile.SetLength", uri );
			}
			else
				try
				{
					lock ( stream )
						stream.SetLength( length );
				}
				catch ( Exception ex )
				{
					throw ArchiveIoException.FromException( "LocalFile.SetLength", uri, ex );
				}
		}
		finally { TaskPool.EndWork(); }
	}

	/// <internalonly/>
	public override void SetTimestamp( long value ) => timestamp = value;

	/// <internalonly/>
	public override void Write( long position, ByteBuffer buffer, int offset = -1, int count = -1 )
	{
		// IO
		ArchiveIoException.ThrowIfCannotWrite( this );
		offset = FileBase.ResolveOffset( buffer, offset );
		count  = FileBase.ResolveLength( buffer, count );
		if ( count == 0 ) return;
		TaskPool.BeginWork();
		try
		{
			IntPtr end = buffer.Address + offset;
			IntPtr to  = end            + count;
			if ( PlatformInfo.IsPosix )
			{
				while ( end != to )
				{
					int write;
					// Unlike Read, a zero-byte positional write counts as a failure, so the loop
					// cannot spin without progress.
					if ( ( write = (int)NativeMethods2.PWrite64( (int)handle, end, (IntPtr)( to.ToInt64() - end.ToInt64() ), position ) ) <= 0 )
						throw ArchiveIoException.FromLastError( "LocalFile.Write", uri );
					end      += write;
					position += write;
				}
			}
			else if ( PlatformInfo.IsWindowsApi )
			{
				var ovl = default( NativeMethods2.Overlapped );
				ovl.Offset = position;
				while ( end != to )
				{
					int write;
					if ( !NativeMethods2.WriteFile( handle, end, (int)( to.ToInt64() - end.ToInt64() ), out write, ref ovl ) )
						throw ArchiveIoException.FromLastError( "LocalFile.Write", uri );
					// A call that succeeds but writes nothing is reported as DiskFull.
					if ( write <= 0 )
						throw ArchiveIoException.FromKind( "LocalFile.Write", uri, FileErrorCode.DiskFull );
					end        += write;
					ovl.Offset += write;
				}
			}
			else
				try
				{
					Task task;
					lock ( stream )
					{
						stream.Position = position;
						// As in Read, one WriteAsync covers the whole range and the lock pairs it
						// with the Position assignment.
						task            =  stream.WriteAsync( buffer.backingArray, offset, count );
					}

					task.Wait();
				}
				catch ( Exception ex )
				{
					throw ArchiveIoException.FromException( "LocalFile.Write", uri, ex );
				}
		}
		finally { TaskPool.EndWork(); }
	}

	/// <internalonly/>
	protected override void ReleaseResources()
	{
		try
		{
			// Closing comes first so the handle or stream is already released when a Temporary
			// file is deleted below.
			Internal_DisposeFileHandle();
		}
		catch ( TinmanException ex )
		{
			// Errors from closing, including a failed timestamp write, are only logged so that
			// deletion and base cleanup still run.
			if ( Logger.IsWarning( DisposableBase.TypeTag ) )
				Logger.Warning( DisposableBase.TypeTag, ex );
		}

		if ( deleteOnClose )
			try
			{
				LocalFileSystem.Instance.DeleteFile( uri );
			}
			catch ( ArchiveIoException e )
			{
				if ( Logger.IsWarning( DisposableBase.TypeTag ) )
					Logger.Warning( DisposableBase.TypeTag, e );
			}

		uri = null;
		base.ReleaseResources();
	}

	/// <internalonly/>
	internal LocalFile( FilePath path, FileFlags flags )
	{
		// Any failure disposes the partly built object, which closes whatever handle or stream was
		// opened, then rethrows.
		try
		{
			uri          = path;
			timestamp = Int64.MinValue;
			var fileName = path.ToString();
			// Only the creation bits select the case; other bits such as Sequential and NoShare
			// are read inside each case.
			var creation = flags & FileFlags.MaskCreation;
			switch ( creation )
			{
			case FileFlags.Read:
				try
				{
					file = new System.IO.FileInfo( fileName );
				}
				catch ( Exception ex )
				{
					throw ArchiveIoException.FromException( "LocalFile.LocalFile", uri, ex );
				}

				var sequential = ( flags & FileFlags.Sequential ) != 0;
				var noShare    = ( flags & FileFlags.NoShare )    != 0;
				if ( PlatformInfo.IsPosix )
				{
					// The numeric arguments to Open and CreateFileW differ per case; Create and
					// Temporary share one branch, and on Windows the attribute argument is the
					// only difference between them.
					handle = NativeMethods2.Open( fileName, 0, 0 );
					stream = null;
				}
				else if ( PlatformInfo.IsWindowsApi )
				{
					handle = NativeMethods2.CreateFileW( fileName, Int32.MinValue, noShare ? 0 : 3, IntPtr.Zero, 3, 128 | ( sequential ? 0x08000000 : 0x10000000 ), IntPtr.Zero );
					stream = null;
				}
				else
				{
					// The fallback leaves handle at -1, so the check below relies on stream, and
					// disposal skips both platform close calls because neither platform flag is
					// set.
					handle = -1;
					try
					{
						// FileMode.Open fails if the file is missing; unless NoShare is set, other
						// readers and writers may open the file too.
						stream     = new System.IO.FileStream( fileName, FileMode.Open, System.IO.FileAccess.Read, noShare ? System.IO.FileShare.None : System.IO.FileShare.Read | System.IO.FileShare.Write, 4096, true );
					}
					catch ( Exception ex )
					{
						throw ArchiveIoException.FromException( "LocalFile.LocalFile", uri, ex );
					}
				}

				// Failure is detected as handle -1 with no stream, and the exception is built from
				// the platform's last error.
				if ( handle.ToInt64() == -1L && stream == null )
					throw ArchiveIoException.FromLastError( "LocalFile.LocalFile", uri );

				readOnly      = true;
				deleteOnClose = false;
				break;
			case FileFlags.Write:
				try
				{
					file = new System.IO.FileInfo( fileName );
				}
				catch ( Exception ex )
				{
					throw ArchiveIoException.FromException( "LocalFile.LocalFile", uri, ex );
				}

				sequential = ( flags & FileFlags.Sequential ) != 0;
				noShare    = ( flags & FileFlags.NoShare )    != 0;
				if ( PlatformInfo.IsPosix )
				{
					handle = NativeMethods2.Open( fileName, 2, 0 );
					stream = null;
				}
				else if ( PlatformInfo.IsWindowsApi )
				{
					handle = NativeMethods2.CreateFileW( fileName, -1073741824, !noShare ? 1 : 0, IntPtr.Zero, 3, 128 | ( sequential ? 0x08000000 : 0x10000000 ), IntPtr.Zero );
					stream = null;
				}
				else
				{
					handle = -1;
					try
					{
						// Write mode opens an existing file for reading and writing; a missing
						// file makes this fail rather than creating one.
						stream = new System.IO.FileStream( fileName, FileMode.Open, System.IO.FileAccess.ReadWrite, noShare ? System.IO.FileShare.None : System.IO.FileShare.Read, 4096, true );
					}
					catch ( Exception ex )
					{
						throw ArchiveIoException.FromException( "LocalFile.LocalFile", uri, ex );
					}
				}

				if ( handle.ToInt64() == -1L && stream == null )
					throw ArchiveIoException.FromLastError( "LocalFile.LocalFile", uri );

				readOnly      = false;
				deleteOnClose = false;
				break;
			case FileFlags.Create:
			case FileFlags.Temporary:
				try
				{
					file = new System.IO.FileInfo( fileName );
				}
				catch ( Exception ex )
				{
					throw ArchiveIoException.FromException( "LocalFile.LocalFile", uri, ex );
				}

				sequential = ( flags & FileFlags.Sequential ) != 0;
				noShare    = ( flags & FileFlags.NoShare )    != 0;
				if ( PlatformInfo.IsPosix )
				{
					handle = NativeMethods2.Open( fileName, 578, 438 );
					stream = null;
				}
				else if ( PlatformInfo.IsWindowsApi )
				{
					handle = NativeMethods2.CreateFileW( fileName, -1073741824, !noShare ? 1 : 0, IntPtr.Zero, 2, ( creation == FileFlags.Temporary ? 256 : 128 ) | ( sequential ? 0x08000000 : 0x10000000 ), IntPtr.Zero );
					stream = null;
				}
				else
				{
					handle = -1;
					try
					{
						// FileMode.Create truncates an existing file or makes a new one.
						stream = new System.IO.FileStream( fileName, FileMode.Create, System.IO.FileAccess.ReadWrite, noShare ? System.IO.FileShare.None : System.IO.FileShare.Read, 4096, true );
					}
					catch ( Exception ex )
					{
						throw ArchiveIoException.FromException( "LocalFile.LocalFile", uri, ex );
					}
				}

				if ( handle.ToInt64() == -1L && stream == null )
					throw ArchiveIoException.FromLastError( "LocalFile.LocalFile", uri );

				readOnly      = false;
				// Only Temporary files are deleted on close.
				deleteOnClose = creation == FileFlags.Temporary;
				break;
			default:
				// Any other creation value is rejected as InvalidArgument.
				throw ArchiveIoException.FromKind( "LocalFile.LocalFile", path, FileErrorCode.InvalidArgument );
			}
		}
		catch ( Exception ) { Dispose(); throw; }
	}

	void Internal_DisposeFileHandle()
	{
		// The timestamp is read before anything is closed; Int64.MinValue means there was no
		// SetTimestamp call and nothing to write back.
		var ts = timestamp;
		// Disposing under the stream's lock waits for any Read, Write, Flush or SetLength that is
		// inside its lock.
		if ( stream != null )
			lock ( stream )
			{
				stream.Dispose();
				stream = null;
			}

		if ( handle != IntPtr.Zero )
		{
			if ( PlatformInfo.IsPosix )
				NativeMethods2.Close( (int)handle );
			else if ( PlatformInfo.IsWindowsApi )
				NativeMethods2.CloseHandle( handle );
			// Zeroing marks the handle closed, so a second call skips this block.
			handle = IntPtr.Zero;
		}

		var finfo = file;
		file = null;
		// Without a set timestamp, the file's own write time is left as it is.
		if ( ts == Int64.MinValue )
			return;

		// This reverses GetTimestamp's conversion: 2 milliseconds become the offset plus 20,000
		// ticks. A failure is rethrown as TinmanException, which ReleaseResources logs instead of
		// propagating.
		try
		{
			// @formatter:off
			finfo.LastWriteTimeUtc = new DateTime( ts * 10000L + 621355968000000000L );
			// @formatter:on
		}
		catch ( Exception ex )
		{
			throw TinmanException.FromNative( "LocalFile.DisposeFileHandle", ex );
		}
	}
}
