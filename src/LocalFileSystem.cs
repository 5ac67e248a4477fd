/*
 * Maps the abstract file-system operations onto the local disk through System.IO, with native
 * calls for free space and LocalFile for open handles. A single shared instance comes from
 * Instance, which LocalFile uses to delete Temporary files on close. Most public methods first
 * pass the path through ValidatePath, which canonicalizes it and has
 * FileSystemExtensions.RequireValidPath check it, then call System.IO, wrapping exceptions in
 * ArchiveIoException and logging at debug level before and info level after each change. Static
 * helpers pick unused temporary names under FilePath.TempDirectory.
 */
using System;
using System.IO;

[ ApiId( "111859A1-AFE6-403E-972F-C57620D2F975" ) ]
internal sealed class LocalFileSystem : FileSystemBase
{
	static readonly SingletonBase<LocalFileSystem> instance = new DefaultSingleton<LocalFileSystem>();
	public static readonly   LogChannel              log = LogFactory.GetChannel( "Tinman.Core.IO.Files.LocalFileSystem" );

	public static LocalFileSystem Instance => LocalFileSystem.instance.GetInstance();

	public override FilePath CurrentDirectory
	{
		get
		{
			string currentDir;
			try
			{
				currentDir = Directory.GetCurrentDirectory();
			}
			catch ( Exception ex )
			{
				throw ArchiveIoException.ForFileError( "LocalFileSystem.Directory", ex.Message );
			}

			return FilePath.Parse( currentDir );
		}
		set
		{
			var uri = ValidatePath( value );
			// The debug message goes out before the change and the info message after it succeeds,
			// so a failure leaves only the debug line.
			if ( Logger.Debug( log ) )
				Logger.Debug( log, "Setting current directory: " + uri );
			try
			{
				Directory.SetCurrentDirectory( uri.ToString() );
			}
			catch ( Exception ex )
			{
				throw ArchiveIoException.FromException( "LocalFileSystem.Directory", value, ex );
			}

			if ( Logger.Info( log ) )
				Logger.Info( log, "Set current directory: " + uri );
		}
	}

	/// <summary>
	/// Limits are per platform; when neither platform flag is set, Int32.MaxValue stands for no
	/// limit.
	/// </summary>
	public override int MaxDirectoryPathLength => PlatformInfo.IsPosix ? 4095 : PlatformInfo.IsWindowsApi ? 247 : Int32.MaxValue;
	public override int MaxFilePathLength => PlatformInfo.IsPosix ? 4095 : PlatformInfo.IsWindowsApi ? 259 : Int32.MaxValue;
	public override int MaxNameLength => PlatformInfo.IsPosix || PlatformInfo.IsWindowsApi ? 255 : Int32.MaxValue;

	public override FilePath[] Roots
	{
		get
		{
			FilePath[] roots;
			try
			{
				IIndexedList<FilePath> list = new ArrayList<FilePath>( 12 );
				// Drives without a root directory are skipped, as are roots that do not parse to
				// an absolute path.
				foreach ( var dinfo in DriveInfo.GetDrives() )
					if ( dinfo.DriveType != DriveType.NoRootDirectory )
					{
						var apath = FilePath.Parse( dinfo.RootDirectory.ToString() );
						if ( apath.IsAbsolute )
							list.Add( apath );
					}

				// When no drive qualifies, "/" is returned, so callers always get at least one
				// root.
				if ( list.Length == 0 )
					list.Add( FilePath.Parse( "/" ) );

				roots = list.ToArray();
			}
			catch ( Exception ex )
			{
				throw ArchiveIoException.ForFileError( "LocalFileSystem.Roots", ex.Message );
			}

			return roots;
		}
	}

	[ Configure ] public static FileHandle CreateTempFile( String name = null, bool deleteOnClose = true )
	{
		var uri     = FilePath.TempDirectory;
		// Up to 100 names are tried; only AlreadyExists leads to another try, and any other error
		// propagates at once.
		var retries = 100;
		while ( retries-- > 0 )
		{
			// Each attempt fills the template with a new unique id; with no name the suffix is
			// ".tmp", otherwise a dot followed by the given name.
			var path = uri.Child( TextBuilder.CreateParser( "tinman3d.temp.#" ).Format( StringUtil.NewUniqueId() ) );
			if ( StringUtil.IsNullOrEmpty( name ) )
				path = path.Append( ".tmp" );
			else
				path = path.Append( '.', name );
#pragma warning disable CA2000 // Dispose objects before losing scope
			// deleteOnClose picks Temporary, which LocalFile deletes on release, or Create, which
			// keeps the file; the returned handle is the caller's to dispose.
			try { return PathExtensions.CreateFile( path, deleteOnClose ? FileFlags.Temporary : FileFlags.Create ); }
#pragma warning restore CA2000 // Dispose objects before losing scope
			catch ( ArchiveIoException ex ) when ( ex.ErrorKind == FileErrorCode.AlreadyExists ) { }
		}

		throw ArchiveIoException.ForFileError( "LocalFileSystem.FileTemp", "Cannot create temporary file." );
	}

	[ Configure ] public static FilePath CreateTempFilePath( string name = null )
	{
		var uri     = FilePath.TempDirectory;
		var retries = 100;
		while ( retries-- > 0 )
		{
			var path = uri.Child( TextBuilder.CreateParser( "tinman3d.temp.#" ).Format( StringUtil.NewUniqueId() ) );
			if ( StringUtil.IsNullOrEmpty( name ) )
				path = path.Append( ".tmp" );
			else
				path = path.Append( '.', name );
			// Nothing is created here; the first candidate that is not an existing directory is
			// returned.
			if ( !PathExtensions.IsDirectory( path ) )
				return path;
		}

		throw ArchiveIoException.ForFileError( "LocalFileSystem.FileTempPath", "Cannot create temporary file path." );
	}

	/// <internalonly/>
	public override void CreateDirectory( FilePath path )
	{
		// Normalize(true) treats the path as a directory; an existing directory makes this a no-op
		// without logging.
		var uri = ValidatePath( path.Normalize( true ) );
		if ( DirectoryExists( uri ) )
			return;
		if ( Logger.Debug( log ) )
			Logger.Debug( log, "Creating directory: " + uri );
		// Missing ancestors are created too, because Internal_DoCreateDirectory recurses toward
		// the root first.
		Internal_DoCreateDirectory( uri );
		if ( Logger.Info( log ) )
			Logger.Info( log, "Created directory: " + uri );
	}

	/// <internalonly/>
	public override bool DeleteDirectory( FilePath path )
	{
		var uri = ValidatePath( path.Normalize( true ) );
		// A missing directory returns false instead of throwing.
		if ( !DirectoryExists( uri ) )
			return false;
		if ( Logger.Debug( log ) )
			Logger.Debug( log, "Deleting directory: " + uri );
		try
		{
			// Directory.Delete with only a path does not recurse, so a non-empty directory fails
			// and is wrapped as an ArchiveIoException.
			Directory.Delete( uri.ToString() );
		}
		catch ( Exception ex )
		{
			throw ArchiveIoException.FromException( "LocalFileSystem.DirectoryDelete", uri, ex );
		}

		if ( Logger.Info( log ) )
			Logger.Info( log, "Deleted directory: " + uri );
		return true;
	}

	/// <internalonly/>
	public override bool DirectoryExists( FilePath path )
	{
		// A null path gives false instead of throwing; other failures are wrapped.
		if ( path == null )
			return false;
		try
		{
			return Directory.Exists( path.ToString() );
		}
		catch ( Exception ex )
		{
			throw ArchiveIoException.FromException( "LocalFileSystem.DirectoryExists", path, ex );
		}
	}

	/// <internalonly/>
	public override long GetFreeSpace( FilePath path )
	{
		var      uri  = ValidatePath( path.Normalize( true ) );
		var      text = uri.ToString();
		long     freeBytesAvailable, totalBytes, totalFreeBytes;
		try
		{
			// Free space is queried only on the Windows API; elsewhere it is reported as 0.
			if ( PlatformInfo.IsWindowsApi )
			{
				if ( !NativeMethods2.GetDiskFreeSpaceExW( text, out freeBytesAvailable, out totalBytes, out totalFreeBytes ) )
					throw ArchiveIoException.FromLastError( "LocalFileSystem.DirectoryFreeSpace", path );
			}
			else
				freeBytesAvailable = 0L;
		}
		catch ( ArchiveIoException ex )
		{
			FilePath parent;
			// A NotFound error retries on the parent, so a path whose leaf does not exist yet
			// reports the space of its nearest existing ancestor; once Parent returns null the
			// result is 0. Other errors also give 0.
			if ( ex.ErrorKind == FileErrorCode.NotFound && ( parent = uri.Parent() ) != null )
				return GetFreeSpace( parent );
			freeBytesAvailable = 0L;
		}

		// Clamps the result so it is never negative.
		return MathUtil.Max( 0L, freeBytesAvailable );
	}

	/// <internalonly/>
	public override bool DeleteFile( FilePath path )
	{
		// Normalize(false) treats the path as a file; a missing file returns false.
		var uri = ValidatePath( path.Normalize( false ) );
		if ( !FileExists( uri ) )
			return false;
		if ( Logger.Debug( log ) )
			Logger.Debug( log, "Deleting file: " + uri );
		try
		{
			File.Delete( uri.ToString() );
		}
		catch ( Exception ex )
		{
			throw ArchiveIoException.FromException( "LocalFileSystem.FileDelete", uri, ex );
		}

		if ( Logger.Info( log ) )
			Logger.Info( log, "Deleted file: " + uri );
		return true;
	}

	/// <internalonly/>
	public override bool FileExists( FilePath path )
	{
		if ( path == null )
			return false;
		try
		{
			return File.Exists( path.ToString() );
		}
		catch ( Exception ex )
		{
			throw ArchiveIoException.FromException( "LocalFileSystem.FileExists", path, ex );
		}
	}

	/// <internalonly/>
	public override FileHandle OpenFile( FilePath path, FileFlags flags )
	{
		FilePath uri = ValidatePath( path.Normalize( false ) );
		// Update opens an existing file for writing or else creates it: the creation bits are
		// cleared, Write is tried, and only a NotFound error leads to the retry with Create.
		if ( ( flags & FileFlags.MaskCreation ) == FileFlags.Update )
		{
			flags &= ~FileFlags.MaskCreation;
			try { return new LocalFile( uri, flags | FileFlags.Write ); }
			catch ( ArchiveIoException ex )
			{
				if ( ex.ErrorKind != FileErrorCode.NotFound )
					throw;
			}

			// The creation bits were cleared above, so this leaves Create as the only mode.
			flags |= FileFlags.Create;
		}

		return new LocalFile( uri, flags );
	}

	/// <internalonly/>
	public override FilePath[]
	ListDirectories( FilePath directory, string pattern = null, bool ignoreCase = true )
	{
		var path = ValidatePath( directory.Normalize( true ) );
		FilePath[] ret;
		try
		{
			IIndexedList<FilePath> list   = new ArrayList<FilePath>( 12 );
			var      dinfo  = new DirectoryInfo( path.ToString() );
			var      finfos = dinfo.GetFileSystemInfos();
			// Only entries with the Directory attribute and without System are kept, filtered by
			// pattern when one is given; results are canonical full paths.
			foreach ( var  finfo in finfos )
				if ( ( finfo.Attributes & ( FileAttributes.Directory | FileAttributes.System ) ) == FileAttributes.Directory )
					if ( pattern == null || FilePath.Matches( pattern, finfo.Name, ignoreCase ) )
						list.Add( FilePath.Parse( finfo.FullName ).Canonical );
			ret = list.ToArray();
		}
		catch ( Exception ex )
		{
			throw ArchiveIoException.FromException( "LocalFileSystem.ListDirectories", path, ex );
		}

		return ret;
	}

	/// <internalonly/>
	public override FilePath[]
	ListFiles( FilePath directory, string pattern = null, bool ignoreCase = true )
	{
		var path = ValidatePath( directory.Normalize( true ) );
		FilePath[] ret;
		try
		{
			IIndexedList<FilePath> list   = new ArrayList<FilePath>( 12 );
			var      dinfo  = new DirectoryInfo( path.ToString() );
			// The pattern is checked by FilePath.Matches below only, so that case sensitivity is
			// controlled here rather than by the file system's own matching.
			var      finfos = dinfo.GetFileSystemInfos();
			// Files are entries with neither Directory nor System set, so System entries appear in
			// neither listing.
			foreach ( var finfo in finfos )
				if ( ( finfo.Attributes & ( FileAttributes.Directory | FileAttributes.System ) ) == 0 )
					if ( pattern == null || FilePath.Matches( pattern, finfo.Name, ignoreCase ) )
						list.Add( FilePath.Parse( finfo.FullName ).Canonical );
			ret = list.ToArray();
		}
		catch ( Exception ex )
		{
			throw ArchiveIoException.FromException( "LocalFileSystem.ListFiles", path, ex );
		}

		return ret;
	}

	/// <internalonly/>
	public override bool CanHandle( FilePath path )
	{
		// PrefixLength 0 is always accepted; length 2 is accepted only on the Windows API when the
		// first character is an ASCII letter; any other length is refused.
		switch ( path.PrefixLength )
		{
		case 0:
			return true;
		case 2:
			{
				if ( !PlatformInfo.IsWindowsApi )
					break;
				var drive = path.ToString()[ 0 ];
				return drive >= 'a' && drive <= 'z' || drive >= 'A' && drive <= 'Z';
			}
		}

		return false;
	}

	/// <internalonly/>
	public override bool IsValidPath( FilePath path )
	{
		if ( !base.IsValidPath( path ) )
			return false;
		// Windows NT path parts rulez
		if ( PlatformInfo.IsWindowsApi )
		{
			// The text is scanned backwards from its end down to the prefix; atEnd stays true
			// while still among a segment's trailing characters, and dots counts trailing dots.
			var text        = path.ToString();
			var atEnd       = true;
			var dots        = 0;
			var last        = text.Length - 1;
			var start       = path.PrefixLength;
			var index       = last;
			for ( ; index >= start; index-- )
			{
				if ( FilePath.IsSeparator( text[ index ] ) )
				{
					atEnd = true;
					dots  = 0;
				}
				else
				{
					// A run of dots at a segment's end is allowed only as the whole segment, at
					// most two: ".." passes, "..." and "name." are rejected, and "a.b" passes
					// because its dot is not trailing.
					if ( atEnd )
					{
						// A segment may not end in any of these three characters.
						if ( text[ index ] == 32 || text[ index ] == 133 || text[ index ] == 160 )
							return false;
						// @formatter:off
						if ( text[ index ] == '.' ) { if ( ++dots > 2 ) return false; continue; }
						else if ( dots > 0 )
							return false;
						// @formatter:on
					}

					atEnd = false;
				}
			}
		}

		return true;
	}

	/// <internalonly/>
	public override FilePath Rename( FilePath path, string name )
	{
		// The target keeps the source's parent with the new name; files are checked before
		// directories, and a path that is neither raises NotFound.
		var source = ValidatePath( path );
		var target = ValidatePath( source.WithName( name ) );
		if ( FileExists( source ) )
		{
			try
			{
				File.Move( source.ToString(), target.ToString() );
			}
			catch ( Exception ex )
			{
				throw ArchiveIoException.FromException( "LocalFileSystem.Rename", path, ex );
			}
		}
		else if ( DirectoryExists( source ) )
		{
			try
			{
				Directory.Move( source.ToString(), target.ToString() );
			}
			catch ( Exception ex )
			{
				throw ArchiveIoException.FromException( "LocalFileSystem.Rename", path, ex );
			}
		}
		else
			throw ArchiveIoException.FromKind( "LocalFileSystem.Rename", path, FileErrorCode.NotFound );

		return target;
	}

	/// <internalonly/>
	[ Constructor ]
	public LocalFileSystem()
	{
		// @formatter:off
		foreach ( var ch in Path.GetInvalidPathChars()     ) invalidChars.Add( ch );
		// Fills the inherited invalidChars with the characters System.IO rejects in paths and in
		// file names.
		foreach ( var ch in Path.GetInvalidFileNameChars() ) invalidChars.Add( ch );
		// @formatter:on
	}

	void Internal_DoCreateDirectory( [ Skip ] FilePath path )
	{
		var parent = path.Parent();
		// @formatter:off
		FilePath currFolder;

		// Recursing on each missing parent creates ancestors from the root downward before this
		// directory.
		if ( parent != null && !DirectoryExists( currFolder = parent ) )
			Internal_DoCreateDirectory( currFolder );
		try { Directory.CreateDirectory( path.ToString() ); }
		catch ( Exception ex )
		{ throw ArchiveIoException.FromException( "LocalFileSystem.DirectoryCreateInternal", path, ex ); }
		// @formatter:off
	}

	FilePath ValidatePath( FilePath path )
	{
		// Callers get back the canonical path that was checked, so later calls use the validated
		// form.
		var ret = path.Canonical;
		FileSystemExtensions.RequireValidPath( this, "LocalFileSystem.Validate", ret );
		return ret;
	}
}
