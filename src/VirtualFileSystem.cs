/*
 * Presents one virtual volume whose paths are served by an ordered list of mappings onto real
 * file-system locations. Each operation walks the mappings in order and translates the virtual
 * path with MapPath. Single-target operations act on the first mapping that yields a target, and
 * Read mappings are skipped for anything that changes files. Listings merge the results of every
 * mapping, translate them back with ReverseMapPath and sort them. A list of open StatisticsFile
 * objects, guarded by a lock, is kept through RegisterOpenFile and UnregisterOpenFile until
 * ReleaseResources clears all state.
 */
using System.Collections.Generic;

internal sealed class VirtualFileSystem : FileSystemBase, IFactory
{
    private FilePath currentDirectory;
    private IIndexedList<StatisticsFile> openFiles;
    [Borrowed]
    private ThreadLock openFilesLock;
    /// <summary>
    /// Holds only the mappings whose Path existed at construction; their order decides which
    /// mapping wins.
    /// </summary>
    private VirtualPathMapping[] mappings;
    private FilePath[] roots;
    private string volume;

    public static IBinder<VirtualFileSystem> Factory => VirtualFileSystemFactory.FactoryProvider.GetInstance();
    public ConfigValue ToConfig() => Factory.Name.CreateValue().NewInstance().SetString( "root", volume).SetChild( "paths", VirtualPathMapping.Factory.SerializeArray( mappings)).Resolve( this);
    /// <summary>
    /// The setter forces the path onto this volume and normalizes it, so a path from another volume
    /// is rebased rather than rejected.
    /// </summary>
    public override FilePath CurrentDirectory { get { return currentDirectory; } set { currentDirectory = value.WithVolume(volume).Normalize(); } }
    public override FilePath[] Roots { get { return roots; } }

    public VirtualFileSystem(string root, IEnumerable<VirtualPathMapping> paths)
    {
        // Keeps only the volume part of the root name as FilePath parses it.
        volume = FilePath.Root.WithVolume(root).Volume;
        IIndexedList<VirtualPathMapping> valid = new ArrayList<VirtualPathMapping>(12);
        foreach(VirtualPathMapping mapping in paths)
        {
            // Create mappings have their directory made first, so the existence check in the next
            // loop keeps them. Failures here are only logged.
            if (mapping.Usage == VirtualPathUsage.Create)
            {
                try
                {
                    PathExtensions.CreateDirectory(mapping.Path);
                }
                catch (ArchiveIoException e)
                {
                    if (global::Logger.IsWarnEnabled(Logger)) global::Logger.Warn(Logger, e);
                }
            }
        }
        foreach(VirtualPathMapping mapping in paths)
        {
            try
            {
                // A mapping survives only if its Path is an existing file or directory. Otherwise
                // it is dropped with a debug message, and that includes the case where the check
                // throws.
                if (PathExtensions.IsFile(mapping.Path))
                {
                    valid.Add(mapping);
                    continue;
                }
                if (PathExtensions.IsDirectory(mapping.Path))
                {
                    valid.Add(mapping);
                    continue;
                }
            }
            catch (ArchiveIoException ex)
            {
                if (global::Logger.IsWarnEnabled(Logger)) global::Logger.Warn( Logger, ex);
            }
            if (global::Logger.Debug(Logger)) global::Logger.Debug( Logger, TextBuilder.CreateParser("Ignoring virtual path mapping: #").Finish(mapping));
        }
        mappings = valid.ToArray();
        // The volume root is both the starting current directory and the only root.
        currentDirectory = FilePath.Root.WithVolume(root);
        roots = new FilePath[] { currentDirectory };
        openFiles = new ArrayList<StatisticsFile>(12);
        openFilesLock = new ThreadLock();
    }

    public override void CreateDirectory(FilePath path)
    {
        foreach(VirtualPathMapping mapping in mappings)
        {
            FilePath target;
            // Read mappings are skipped, so the directory is created in the first writable mapping
            // that covers the path.
            if ((target = mapping.MapPath(path, volume)) != null && mapping.Usage != VirtualPathUsage.Read)
            {
                try
                {
                    PathExtensions.CreateDirectory(target);
                }
                catch (ArchiveIoException e)
                {
                    // NotFound moves on to the next mapping; any other failure ends the call.
                    if (e.ErrorKind != FileErrorCode.NotFound) throw;
                    continue;
                }
                return;
            }
        }
        // Reached when no writable mapping could take the path.
        throw ArchiveIoException.FromKind("VirtualFileSystem.DirectoryCreate", path, FileErrorCode.AccessDenied);
    }

    public override bool DeleteDirectory(FilePath path)
    {
        FilePath target;
        foreach(VirtualPathMapping mapping in mappings)
        {
            if ((target = mapping.MapPath(path, volume)) != null && mapping.Usage != VirtualPathUsage.Read)
            {
                try
                {
                    // A false result also falls through to the next mapping, so the call returns
                    // true if any writable mapping deleted the directory.
                    if (PathExtensions.DeleteDirectory( target)) return true;
                }
                catch (ArchiveIoException e)
                {
                    if (e.ErrorKind != FileErrorCode.NotFound) throw;
                    continue;
                }
            }
        }
        return false;
    }

    public override bool DirectoryExists(FilePath path)
    {
        if (path == null) return false;
        foreach( VirtualPathMapping mapping in mappings)
        {
            FilePath target = mapping.MapPath( path, volume);
            // Read mappings count here, since checking existence changes nothing.
            if (target != null && PathExtensions.IsDirectory( target))
            {
                return true;
            }
        }
        return false;
    }

    public override long GetFreeSpace(FilePath path)
    {
        foreach(VirtualPathMapping mapping in mappings)
        {
            FilePath target;
            if ((target = mapping.MapPath(path, volume)) != null && mapping.Usage != VirtualPathUsage.Read)
            {
                // Reports the free space of the real file system behind the first writable
                // mapping; it returns 0 when none covers the path.
                return target.GetFileSystem().GetFreeSpace(target);
            }
        }
        return 0;
    }

    public override bool DeleteFile(FilePath path)
    {
        FilePath target;
        foreach(VirtualPathMapping mapping in mappings)
        {
            if ((target = mapping.MapPath(path, volume)) != null && mapping.Usage != VirtualPathUsage.Read)
            {
                try
                {
                    if (PathExtensions.DeleteFile( target)) return true;
                }
                catch (ArchiveIoException e)
                {
                    if (e.ErrorKind != FileErrorCode.NotFound) throw;
                    continue;
                }
            }
        }
        return false;
    }

    public override bool FileExists(FilePath path)
    {
        // True when some mapping translates the path to an existing file.
        return FindDirectoryMapping(path) != null;
    }

    /// <summary>
    /// Returns the real path from the first mapping, in order, whose target is an existing file, or
    /// null.
    /// </summary>
    public FilePath FindDirectoryMapping(FilePath path)
    {
        if (path == null) return null;
        foreach (VirtualPathMapping mapping in mappings)
        {
            FilePath target = mapping.MapPath(path, volume);
            if (target != null && PathExtensions.IsFile( target))
            {
                return target;
            }
        }
        return null;
    }

    public override FileHandle OpenFile(FilePath path, FileFlags flags)
    {
        // Only the creation bits decide how each mapping is treated; the other flags pass through.
        FileFlags creation = flags & FileFlags.MaskCreation;
        bool readOnlyExists = false;
        foreach(VirtualPathMapping mapping in mappings)
        {
            FilePath target;
            if ((target = mapping.MapPath(path, volume)) != null)
            {
                bool exists = PathExtensions.IsFile( target);
                // A Read mapping cannot serve an open that may create a file. It only records
                // whether the file exists there, so the final error can say ReadOnly instead of
                // NotFound.
                if (creation != 0 && mapping.Usage == VirtualPathUsage.Read)
                {
                    readOnlyExists |= exists;
                }
                else
                {
                    if (exists)
                    {
                        // Update on an existing file becomes a plain write.
                        if (creation == FileFlags.Update)
                        {
                            flags = (flags & ~FileFlags.MaskCreation) | FileFlags.Write;
                        }
                    }
                    else
                    {
                        // A plain open of a missing file tries the next mapping.
                        if (creation == 0)
                        {
                            continue;
                        }
                        if (creation == FileFlags.Update)
                        {
                            // Update on a missing file becomes a create; other creation modes pass
                            // unchanged.
                            flags = (flags & ~FileFlags.MaskCreation) | FileFlags.Create;
                        }
                    }
                    return new StatisticsFile( this, PathExtensions.CreateFile( target, flags), path);
                }
            }
        }
        // For example, a file present only under a Read mapping and opened for Update fails with
        // ReadOnly.
        throw ArchiveIoException.FromKind("VirtualFileSystem.FileNew", path, readOnlyExists ? FileErrorCode.ReadOnly : FileErrorCode.NotFound);
    }

    public override FilePath[] ListDirectories(FilePath path, string pattern = null, bool recursive = true)
    {
        IMutableList<FilePath> result = new KeyBuffer<FilePath>(12);
        foreach (VirtualPathMapping mapping in mappings)
        {
            FilePath relative;
            // Adds mount points that lie below the listed path. With Mapped "/a/b" and path "/a",
            // the relative path is "b", so "/a/b" is listed even if no real folder holds it. A
            // mapping at exactly this path gives the current-directory path and is skipped.
            if ((relative = mapping.Mapped.MakeRelative( path.WithoutVolume(), null, true)) != null && relative != FilePath.CurrentDirectory)
            {
                result.Add( path.Child( relative.FirstSegment));
            }
        }
        for (int index = 0; index < mappings.Length; index++)
        {
            try
            {
                FilePath target = mappings[index].MapPath( path, volume);
                if (target == null)
                {
                    continue;
                }
                // A target that is itself another mapping's real Path is skipped, and so is any
                // entry equal to one, so those folders are not listed under this mapping.
                if (IsMappedElsewhere( index, target))
                {
                    continue;
                }
                foreach (FilePath entry in PathExtensions.ListDirectories(target, pattern, recursive))
                {
                    if (!IsMappedElsewhere( index, entry))
                    {
                        result.Add( mappings[index].ReverseMapPath(entry, volume));
                    }
                }
            }
            catch (ArchiveIoException ex)
            {
                // Missing real folders are ignored, so one absent mapping does not fail the whole
                // listing.
                if (ex.ErrorKind != FileErrorCode.NotFound)
                {
                    throw;
                }
            }
        }
        return DefaultComparers<FilePath>.Sort(result.ToArray(), 0, -1);
    }

    public override FilePath[] ListFiles(FilePath path, string pattern = null, bool recursive = true)
    {
        IMutableList<FilePath> result = new KeyBuffer<FilePath>(12);
        foreach (VirtualPathMapping mapping in mappings)
        {
            try
            {
                FilePath target = mapping.MapPath( path, volume);
                if (target == null)
                {
                    continue;
                }
                // Unlike ListDirectories, this does not filter out entries that equal another
                // mapping's Path.
                foreach (FilePath entry in PathExtensions.ListFiles(target, pattern, recursive))
                {
                    result.Add( mapping.ReverseMapPath(entry, volume));
                }
            }
            catch (ArchiveIoException ex)
            {
                if (ex.ErrorKind != FileErrorCode.NotFound)
                {
                    throw;
                }
            }
        }
        return DefaultComparers<FilePath>.Sort(result.ToArray(), 0, -1);
    }

    /// <summary>
    /// Only the volume name is compared; the path part is not checked against the mappings.
    /// </summary>
    public override bool CanHandle(FilePath path) => volume == path.Volume;
    public override FilePath Rename(FilePath path, string name)
    {
        foreach(VirtualPathMapping mapping in mappings)
        {
            FilePath target;
            if ((target = mapping.MapPath(path, volume)) != null && mapping.Usage != VirtualPathUsage.Read)
            {
                // Renames in the first writable mapping and returns the new real path translated
                // back into this volume.
                return mapping.ReverseMapPath(PathExtensions.Rename(target, name), volume);
            }
        }
        throw ArchiveIoException.FromKind("VirtualFileSystem.Rename", path, FileErrorCode.NotFound);
    }

    protected override void ReleaseResources()
    {
        if (openFilesLock != null)
        {
            openFilesLock.Dispose();
            openFilesLock = null;
        }
        currentDirectory = null;
        openFiles = null;
        mappings = null;
        roots = null;
        volume = null;
        base.ReleaseResources();
    }

    internal void RegisterOpenFile( StatisticsFile file)
    {
        openFilesLock.Using();
        try
        {
            openFiles.Add( file);
        }
        finally
        {
            openFilesLock.Done();
        }
    }

    internal void UnregisterOpenFile(StatisticsFile file)
    {
        ThreadLock fileLock;
        // After ReleaseResources the lock is null, and removal is skipped.
        if ((fileLock = openFilesLock) == null)
        {
            return;
        }
        fileLock.Using();
        try
        {
            openFiles.Remove(file);
        }
        finally
        {
            fileLock.Done();
        }
    }

    /// <summary>
    /// True when the path equals the real Path of any mapping other than the one at index.
    /// </summary>
    private bool IsMappedElsewhere(int index, FilePath path)
    {
        bool found = false;
        for (int other = 0; other < mappings.Length; other++)
        {
            if (index != other && mappings[other].Path.Equals(path))
            {
                found = true;
                break;
            }
        }
        return found;
    }

    public static readonly LogChannel Logger = LogFactory.GetChannel("Tinman.Core.IO.Files.VirtualFileSystem");
}
