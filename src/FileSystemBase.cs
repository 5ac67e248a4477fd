
/// <summary>
/// Keeps a static registry of file system instances. Every constructor adds itself, and
/// ReleaseResources removes it, dropping the registry once it is empty; both hold ThreadLock,
/// although ClearRegistry does not. FindFileSystem returns the first instance, in registration
/// order, whose CanHandle accepts the path, or null. PushDirectory saves CurrentDirectory on a
/// stack before replacing it, and PopDirectory restores it, doing nothing on an empty stack.
/// IsValidPath rejects characters in InvalidChars, which defaults to '/', '\\', CR and LF, though
/// separators after the base are allowed. It then applies the path and name length limits, each
/// int.MaxValue unless overridden.
/// </summary>
abstract class FileSystemBase : DisposableBase, IFileSystem {

    protected IMutableList<char> invalidChars;
    [Singleton]
    static IIndexedList<FileSystemBase> nhandler_registry;
    IDeque<FilePath> ncdir_path_stack;

    #region Filesystem implementation fundamentals

    [Factory]
    [Synchronized]
    public static FileSystemBase FindFileSystem(FilePath path)
    {
        ThreadLock.Enter(true);
        try {
            if (nhandler_registry != null) {
                for (int i = 0; i < nhandler_registry.Length; ++i) {
                    FileSystemBase backend = nhandler_registry.GetAt(i);
                    if (backend.CanHandle(path)) {
                        return backend;
                    }
                }
            }
            return null;
        }
        finally { ThreadLock.Leave(); }
    }

    internal static void RegisterFileSystem(FileSystemBase fileSystem) {
        ThreadLock.Enter(true);
        try {
            if (nhandler_registry == null) {
                nhandler_registry = new ArrayList<FileSystemBase>(12);
            }
            if (fileSystem != null && !nhandler_registry.Contains(fileSystem)) {
                nhandler_registry.Add(fileSystem);
            }
        }
        finally { ThreadLock.Leave(); }
    }

    internal static void ClearRegistry()
    {
        nhandler_registry = null;
    }

    public virtual long GetFreeSpace(FilePath path)
    {
        return 0L;
    }

    public void PopDirectory() {
        if (ncdir_path_stack.Length == 0) { return; }
        CurrentDirectory = ncdir_path_stack.PopBack();
    }

    public void PushDirectory(FilePath directory) {
        ncdir_path_stack.PushBack(CurrentDirectory);
        CurrentDirectory = directory;
    }

    protected FileSystemBase() : base(false) {
        ncdir_path_stack = new Deque<FilePath>(12);
        invalidChars = new OrderedTreeSet<char>(ArrayUtil.CharComparer, 12);
        invalidChars.Add('/');
        invalidChars.Add('\\');
        invalidChars.Add('\r');
        invalidChars.Add('\n');
        RegisterFileSystem(this);
    }

    protected override void ReleaseResources() {
        ThreadLock.Enter(true);
        try {
            if (nhandler_registry != null) {
                nhandler_registry.Remove(this);
                if (nhandler_registry.Length == 0) {
                    nhandler_registry = null;
                }
            }
        }
        finally { ThreadLock.Leave(); }
        ncdir_path_stack = null;
        invalidChars = null;
        base.ReleaseResources();
    }

    #endregion

    #region UTF-16 filter for possible use by implementing code

    public virtual bool IsValidPath(FilePath path)
    {
        ISequence<char> blocked_char_scan = InvalidChars;
        string text = path.ToString();
        for (int i = 0; i < (path.LengthOfBase - 1); ++i) {
            if (blocked_char_scan.Contains(text[i])) { return false; }
        }
        for (int i = path.LengthOfBase; i < text.Length; ++i) {
            if ((text[i] != '/') && (text[i] != '\\') && blocked_char_scan.Contains(text[i])) { return false; }
        }
        if (!path.IsFilePath) {
            if (path.PathLength > MaxDirectoryPathLength) { return false; }
        }
        else {
            if (path.PathLength > MaxFilePathLength) { return false; }
        }
        if (path.PathLength > MaxNameLength) {
            for (FilePath p = path; p != null; p = p.Parent()) {
                if (p.Name.Length > MaxNameLength) { return false; }
            }
        }
        return true;
    }

    public virtual bool SupportsDirectories { get { return true; } }
    public virtual bool SupportsFiles { get { return true; } }
    public virtual bool IsCaseSensitive { get { return true; } }
    public ISequence<char> InvalidChars { get { return invalidChars; } }

    public virtual int MaxDirectoryPathLength { get { return int.MaxValue; } }
    public virtual int MaxFilePathLength { get { return int.MaxValue; } }
    public virtual int MaxNameLength { get { return int.MaxValue; } }

    #endregion UTF-16 filter for possible use by implementing code
    #region Filesystem command set that will be implemented by all filesystems (in this project)

    public abstract FilePath CurrentDirectory { get; set; }
    public abstract FilePath[] Roots { get; }

    public abstract void CreateDirectory(FilePath path);

    public abstract bool DeleteDirectory(FilePath path);

    public abstract bool DirectoryExists(FilePath path);

    public abstract bool DeleteFile(FilePath path);

    public abstract bool FileExists(FilePath path);

    public abstract FileHandle OpenFile(FilePath path, FileFlags flags);

    public abstract FilePath[] ListDirectories(FilePath path, string pattern = null, bool recurse = true);

    public abstract FilePath[] ListFiles(FilePath path, string pattern = null, bool recurse = true);

    public abstract bool CanHandle(FilePath path);    // Return true if it's yours, else false.

    public abstract FilePath Rename(FilePath path, string name);

    #endregion
}
