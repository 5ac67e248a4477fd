
/// <summary>
/// Extension helpers over FilePath; most members reject a void path through EnsureValid, while the
/// query and delete helpers return false, 0 or null for it instead.
/// </summary>
static class PathExtensions
{
    public static void CopyFileTo (this FilePath source, FilePath dest)
    {
        // The destination is opened before the source, so a failure to open the source still
        // disposes the already-created destination in the outer finally.
        BinaryStream destT = dest.OpenStream (FileFlags.Write | FileFlags.Update | FileFlags.Sequential);
        try {
            BinaryStream sourceT = source.OpenStream (FileFlags.Sequential);
            try {
                sourceT.StreamCopyTo (destT);
            }
            finally {
                sourceT.Dispose ();
            }

            // Flushed only after the copy succeeds; if copying throws, the destination is disposed
            // without this explicit flush.
            destT.StreamFlush ();
        }
        finally {
            destT.Dispose ();
        }
    }

    /// <summary>
    /// Deletes a directory or a file; returns false when the path is neither, including when it is
    /// void.
    /// </summary>
    public static bool Delete (this FilePath path)
    {
        if (path.IsDirectory ())
            return path.DeleteDirectory ();

        if (path.IsFile ()) {
            try { return path.DeleteFile (); }
            catch (ArchiveIoException error) {
                if (error.ErrorKind != FileErrorCode.NotFound)
                    throw;
            }
        }

        return false;
    }

    /// <summary>
    /// With deleteSelf false only the contents are removed; tester decides which entries are
    /// deleted and recurse decides which subdirectories are descended into.
    /// </summary>
    public static bool DeleteRecursive (this FilePath path, bool deleteSelf = true,
           PathFilter tester = null, Filter<FilePath> recurse = null)
    {
        if (path.IsVoid)
            return false;

        // Starts true and is and-ed with every delete, so one failed delete makes the result false
        // while the remaining deletes still run.
        bool found = true;
        ArrayList<FilePath> paths;

        if (path.IsFile ()) {
            if (deleteSelf && (tester == null || tester.Invoke (path, true)))
                found &= path.DeleteFile ();
        }
        else if (path.IsDirectory ()) {
            // FindAll appends each directory before its descendants, so walking the list backwards
            // deletes children before the folders that hold them.
            FindAll (path, tester, recurse, paths = new ArrayList<FilePath> (12));
            for (var i = paths.Length - 1; i >= 0; i--)
                found &= Delete (paths.GetAt (i));

            // The folder itself is deleted last, after its contents; this fails when filtered-out
            // entries remain inside it.
            if (deleteSelf) {
                if (tester == null || tester.Invoke (path, false))
                    found &= path.DeleteDirectory ();
            }
        }

        return found;
    }

    /// <summary>
    ///   Create the directory described by <paramref name="path" /> or raise an
    ///   <see cref="ArchiveIoException" /> in case the path is void.
    /// </summary>
    /// <param name="path">path of the directory to create</param>
    /// <returns>
    ///   path of the directory created
    /// </returns>
    public static FilePath CreateDirectory (this FilePath path)
    {
        path.EnsureValid ("PathExtensions.DirectoryCreate");
        path.GetService ().DirectoryCreate (path);
        return path;
    }

    public static bool DeleteFile (this FilePath path)
    {
        if (path.IsVoid)
            return false;

        return path.GetService ().FileDelete (path);
    }

    public static bool IsFile (this FilePath path)
    {
        return !path.IsVoid && path.GetService ().FileExists (path);
    }

    public static long GetLength (this FilePath path)
    {
        return path.IsVoid ? 0 : path.GetService ().FileSize (path);
    }

    public static bool DeleteDirectory (this FilePath path)
    {
        if (path.IsVoid)
            return false;

        return path.GetService ().DirectoryDelete (path);
    }

    public static bool IsDirectory (this FilePath path)
    {
        if (path.IsVoid)
            return false;

        return path.GetService ().DirectoryExists (path);
    }

    [Configure]
    public static FileHandle CreateFile (this FilePath path, FileFlags flags)
    {
        path.EnsureValid ("PathExtensions.FileNew");
        return path.GetService ().FileNew (path, flags);
    }

    /// <summary>
    /// Files of a folder are listed before its subdirectories, and each subdirectory is added
    /// before its own contents are searched; a supplied list is appended to and returned.
    /// </summary>
    public static IMutableList<FilePath> FindAll (this FilePath path, PathFilter tester = null,
           Filter<FilePath> recurse = null, IMutableList<FilePath> found = null)
    {
        path.EnsureValid ("PathExtensions.FindAll");
        IMutableList<FilePath> paths = found ?? new PathCollection<FilePath> (12);
        FilePath[] items = path.ListFiles ();

        foreach (FilePath child in items) {
            if (tester == null || tester.Invoke (child, true))
                paths.Add (child);
        }

        items = path.ListDirectories ();
        foreach (FilePath child in items) {
            if (tester == null || tester.Invoke (child, false))
                paths.Add (child);

            // A subdirectory is descended into even when tester rejected it, so its matching
            // contents are still collected.
            if (recurse == null || recurse.Invoke (child))
                FindAll (child, tester, recurse, paths);
        }

        return paths;
    }

    /// <summary>
    /// For a file path whose parent is a folder, the search moves to that parent and looks for the
    /// file's own name unless another name is given.
    /// </summary>
    public static PathFinder Find (this FilePath @this, string name = null)
    {
        if (@this.IsFilePath) {
            FilePath path = @this.GetParent ();
            if (path != null && !path.IsFilePath)
                return path.Find (name ?? @this.PathName);
        }

        return new PathFinder (@this, name);
    }

    /// <summary>
    ///   Returns a directory or file of the given name that is found in the folder of this path
    ///   or in one of its ancestors.
    /// </summary>
    /// <param name="this">the path to start from</param>
    /// <param name="name">the name of the entry to look for</param>
    /// <returns>path of the entry if found; otherwise, <c>null</c></returns>
    /// <remarks>
    ///   The hierarchy of parent directories of <paramref name="this" /> is walked
    ///   until the root is reached. The first directory holding an entry named
    ///   <paramref name="name" /> will have the path of that entry returned.
    /// </remarks>
    public static FilePath FindAncestor (this FilePath @this, string name)
    {
        if (@this.IsVoid)
            return null;

        // The search begins in the folder of this path and climbs one level per pass until
        // GetParent returns null at the root.
        FilePath parent = @this.Folder;
        do {
            FilePath path = parent.PathChild (name);
            if (path.IsDirectory () || path.IsFile ())
                return path;

            parent = parent.GetParent ();
        }
        while (parent != null);
        return null;
    }

    public static FilePath[] ListDirectories (this FilePath path, string name = null, bool traverseLinks = true)
    {
        path.EnsureValid ("PathExtensions.ListDirectories");
        return path.GetService ().ListDirectories (path, name, traverseLinks);
    }

    public static FilePath[] ListFiles (this FilePath path, string name = null, bool traverseLinks = true)
    {
        path.EnsureValid ("PathExtensions.ListFiles");
        return path.GetService ().ListFiles (path, name, traverseLinks);
    }

    [HotPath]
    public static FilePath MakeRelative (this FilePath path, FilePath parent, bool face = false,
           bool traverseLinks = true)
    {
        if (path.IsVoid || parent.IsVoid)
            return null;

        FilePath pathV = path.Folder;
        FilePath parentV = parent.Folder;
        var hierarchy = 0;

        while (parentV != null) {
            FilePath child = pathV.GetRelativePath (parentV, null, traverseLinks);
            if (child == null) {
                parentV = parentV.GetParent ();
                hierarchy++;
                continue;
            }

            // The prefix is added only when no parent segment was prepended, so the result always
            // starts with an explicit current or parent folder segment.
            if (hierarchy == 0 && face)
                child = FilePath.CurrentFolder.Append (child);

            // For example, hierarchy 2 with child "x" yields two parent-folder segments followed
            // by "x".
            while (hierarchy-- > 0)
                child = FilePath.ParentFolder.Append (child);

            return child;
        }

        return null;
    }

    /// <summary>
    ///   Creates the parent directory of a path if it's absent. Will do nothing
    ///   if the path is the root directory, which has no parent.
    /// </summary>
    /// <param name="path">reference to the path</param>
    /// <returns>the given path</returns>
    public static FilePath CreateParentDirectory (this FilePath path)
    {
        path.EnsureValid ("PathExtensions.ParentDirectoryCreate");
        FilePath parent = path.GetParent ();
        // A path with no parent is returned unchanged.
        if (parent == null)
            return path; // REACHED THE ROOT

        parent.CreateDirectory ();
        return path;
    }

    /// <summary>
    ///   Returns the entire content of the file referenced by <paramref name="path"/>.
    /// </summary>
    /// <param name="path"> reference to a file </param>
    /// <returns> the entire content of a file </returns>
    [Configure]
    public static ByteBuffer ReadAllBytes (this FilePath path)
    {
        // The stream is not disposed here.
        var stream = path.OpenStream (FileFlags.Sequential);
        return stream.ToBuffer ();
    }

    /// <summary>
    ///   Returns the entire textual content of the file referenced by <paramref name="path"/>.
    /// </summary>
    /// <param name="path"> reference to a file </param>
    /// <param name="encoding"> the encoding to use for reading; US-ASCII if <c>null</c> </param>
    /// <param name="guessByteOrder">
    ///   Try to discern how the file is encoded, and select the encoding appropriately.
    /// </param>
    /// <returns> the entire textual content of a file </returns>
    public static string ReadAllText (this FilePath path, TextEncoding encoding = null, bool guessByteOrder = false)
    {
        BinaryStream stream = path.OpenStream (FileFlags.Sequential);
        if (guessByteOrder)
            return DataStreamExtensions.DetectEncoding (stream, encoding).ReadAll ();

        // Without an explicit encoding the text is read as US-ASCII.
        if (encoding == null)
            return stream.AsText (SingleByteEncoding.UsAscii).ReadAll ();

        return stream.AsText (encoding).ReadAll ();
    }

    /// <summary>
    ///   Rename the directory or file referenced by this path.
    /// </summary>
    /// <param name="value">the new name</param>
    /// <returns>path to renamed directory or file</returns>
    public static FilePath Rename (this FilePath path, string value)
    {
        path.EnsureValid ("PathExtensions.Rename");
        return path.GetService ().Rename (path, value);
    }

    /// <summary>
    ///   Opens a buffered stream on the file referenced by a path.
    /// </summary>
    /// <param name="path"> reference to a file </param>
    /// <param name="flags"> reference to <see cref="FileFlags"/> </param>
    /// <param name="streamBuffer">
    ///   Size for the internal buffer operation.
    ///   The default value is <c>64K</c> with no real care taken in
    ///   determining an optimal size for all machines
    /// </param>
    /// <returns> reference to a new stream instance </returns>
    [Configure]
    public static BinaryStream OpenStream (this FilePath path, FileFlags flags, int streamBuffer = 65536)
    {
        path.EnsureValid ("PathExtensions.StreamNew");
        // The trailing true is passed to StreamCreate together with the buffer size; the returned
        // stream wraps a new handle opened with the given flags.
        return path.CreateFile (flags).StreamCreate (streamBuffer, true);
    }

    public static void EnsureValid (this FilePath path, string method)
    {
        if (path.IsVoid)
            throw ArchiveIoException.ForInvalidPath (method, FilePath.Empty.ToString ());
    }

    public static void WriteAllBytes (this FilePath path, ByteBuffer buffer)
    {
        BinaryStream strm = path.OpenStream (FileFlags.Write | FileFlags.Update | FileFlags.Sequential);
        try {
            strm.Write (buffer);
            strm.StreamFlush ();
        }
        finally {
            strm.Dispose ();
        }
    }

    /// <summary>
    ///   Writes the textual content <paramref name="text"/> to the file referenced by <paramref name="path"/>.
    /// </summary>
    /// <param name="path"> reference to a file </param>
    /// <param name="text"> textual content to write </param>
    /// <param name="codec"> how the characters should be encoded when written; US-ASCII if <c>null</c> </param>
    /// <param name="guessCodec">
    /// Write a byte order mark for the encoding before the text.
    /// </param>
    public static void WriteAllText (this FilePath path, string text, TextEncoding codec = null, bool guessCodec = false)
    {
        TextEncoding newCodec;
        // A null codec falls back to US-ASCII, matching ReadAllText.
        if (codec == null)
            newCodec = SingleByteEncoding.UsAscii;
        else
            newCodec = codec;

        var strm = path
           .OpenStream (FileFlags.Write | FileFlags.Update | FileFlags.Sequential);

        // With guessCodec set, a byte order mark for the codec is written before the text.
        Base85Encoding outs = guessCodec
                                   ? DataStreamExtensions.WriteByteOrderMark (strm, newCodec)
                                   : strm.AsText (newCodec);
        try {
            outs.Write (text);
            outs.StreamFlush ();
        }
        finally {
            outs.Dispose ();
        }
    }
}
