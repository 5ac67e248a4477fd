/*
 * Serves a read-only file tree held in memory: AddFile stores a buffer under each resolved path
 * and records every ancestor as a folder, and OpenFile wraps a stored buffer in a MemoryFile.
 * Paths for opening, adding and listing go through ResolvePath, which makes them absolute against
 * the current directory and canonical, so stored keys and lookups agree. Creating, deleting or
 * renaming anything throws a no-write-access error, and ReleaseResources disposes every stored
 * buffer.
 */
using System;
using System.Collections.Generic;

internal sealed class MemoryFileSystem : FileSystemBase, IBufferView
{
	IMutableList<FilePath> folders;
	FilePath currentDirectory;
	[ Borrowed ] IDictionaryBase<FilePath, ByteBuffer> contents;
	FilePath root;
	string rootScheme;

	public override FilePath CurrentDirectory
	{
		get => currentDirectory;
		set => currentDirectory = ResolvePath( value );
	}

	public long ByteSize
	{
		get
		{
			// Sums buffer capacities, not used lengths.
			var ret = 0L;
			foreach ( var buffer in contents.SecondValues )
				ret += buffer.Capacity;
			return ret;
		}
	}

	public override FilePath[] Roots => new[] { root };

	public MemoryFileSystem( String path )
	{
		// The root and the starting current directory are the same resolved path, and its scheme
		// is what CanHandle compares.
		currentDirectory = root = FilePath.Empty.Resolve( path );
		rootScheme = root.Scheme;
#pragma warning disable CA2000 // Dispose objects before losing scope
		folders  = new KeyBuffer<FilePath>( new Equality<FilePath>( EqualityHelper<FilePath>.Default ), 12 );
		contents = new ConfigHashMap<FilePath, ByteBuffer>( new Equality<FilePath>( EqualityHelper<FilePath>.Default ), 12 );
#pragma warning restore CA2000 // Dispose objects before losing scope
	}

	/// <internalonly/>
	public override void CreateDirectory( FilePath path ) => throw ArchiveIoException.ForNoWriteAccess( "MemoryFileSystem.DirectoryCreate", path );

	/// <internalonly/>
	public override bool DeleteDirectory( FilePath path ) => throw ArchiveIoException.ForNoWriteAccess( "MemoryFileSystem.DirectoryDelete", path );

	/// <internalonly/>
	public override bool DirectoryExists( FilePath path )
	{
		if ( path == null )
			return false;
		if ( !CanHandle( path ) )
			return false;
		// Existence checks apply only Canonical, not ResolvePath, so a relative path is not made
		// absolute here.
		return folders.Contains( path.Canonical );
	}

	/// <internalonly/>
	public override bool DeleteFile( FilePath path ) => throw ArchiveIoException.ForNoWriteAccess( "MemoryFileSystem.FileDelete", path );

	/// <internalonly/>
	public override bool FileExists( FilePath path )
	{
		if ( path == null )
			return false;
		if ( !CanHandle( path ) )
			return false;
		return contents.ContainsKey( path.Canonical );
	}

	/// <internalonly/>
	public override FileHandle OpenFile( FilePath path, FileFlags flags )
	{
		// Any creation bit is refused; only opening an existing file is allowed.
		if ( ( flags & FileFlags.MaskCreation ) != 0 )
			throw ArchiveIoException.ForNoWriteAccess( "MemoryFileSystem.FileNew", path );
		var uri     = ResolvePath( path );
		var datFile = contents.GetValueOrDefault( uri, null );
		if ( datFile == null )
			throw ArchiveIoException.FromKind( "MemoryFileSystem.FileNew", uri, FileErrorCode.NotFound );
		// The MemoryFile gets AsByteBuffer of the stored buffer, while the stored buffer stays in
		// contents and is disposed with the file system.
		return new MemoryFile( uri, datFile.AsByteBuffer() );
	}

	public void AddFile( FilePath path, [ Borrowed ] ByteBuffer data )
	{
		var uri  = ResolvePath( path );
		// Replacing an existing path disposes the buffer it held before.
		var previous  = contents.SetValue( uri, data );
		// Folders are implicit here.
		if ( previous != null )
			previous.Dispose();
		// Walks from the file's parent up to the root, adding each ancestor, so ListDirectories
		// and DirectoryExists see the implied folders.
		for ( FilePath parent;
			  ( parent = uri.Parent() ) != null;
			  folders.Add( uri = parent ) ) {}
	}

	/// <internalonly/>
	public override FilePath[] ListDirectories( FilePath directory, string pattern = null, bool ignoreCase = true ) => GetPaths( ResolvePath( directory ), folders, pattern, ignoreCase );

	/// <internalonly/>
	public override FilePath[] ListFiles( FilePath directory, string pattern = null, bool ignoreCase = true ) => GetPaths( ResolvePath( directory ), contents.FirstKeys, pattern, ignoreCase );

	/// <internalonly/>
	public override bool CanHandle( FilePath path ) => rootScheme == path.Scheme;

	/// <internalonly/>
	public override FilePath Rename( FilePath path, string name ) => throw ArchiveIoException.ForNoWriteAccess( "MemoryFileSystem.Rename", path );

	/// <internalonly/>
	protected override void ReleaseResources()
	{
		if ( contents != null )
		{
			// Every stored buffer is disposed before the map is dropped.
			DictionaryDisposer<FilePath, ByteBuffer>.DisposeValues( contents );
			contents = null;
		}

		folders          = null;
		currentDirectory = null;
		root             = null;
		rootScheme       = null;
		base.ReleaseResources();
	}

	static FilePath[] GetPaths( FilePath directory, IEnumerable<FilePath> paths, string pattern, bool ignoreCase )
	{
		IIndexedList<FilePath> list = new ArrayList<FilePath>( 12 );
		foreach ( var path2 in paths )
		{
			// Only direct children match: an entry is listed when its parent equals the directory,
			// then filtered by pattern.
			var path1 = path2.Parent();
			if ( path1 != null && path1.Equals( directory ) )
				if ( pattern == null || FilePath.Matches( pattern, path2.Name, ignoreCase ) )
					list.Add( path2 );
		}

		return list.ToArray();
	}

	FilePath ResolvePath( FilePath path ) => path.MakeAbsolute( currentDirectory ).Resolve( rootScheme ).Canonical;
}
