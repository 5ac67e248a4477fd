
/// <summary>
/// Read-only file system for paths whose base name is "http:" or "https:". Create, delete and
/// rename throw no-write-access, and both listing methods throw not-supported. DirectoryExists and
/// FileExists first check sets of known directory and file URI strings under nlist_lock.
/// DirectoryExists is true unless the path is a known file. FileExists is false for a known
/// directory or anything beneath one, and otherwise sends a HEAD request. OpenFile rejects creation
/// flags and returns an HttpFile that uses an acquired handle to the shared web client.
/// </summary>
sealed class HttpFileSystem : FileSystemBase, IDirectoryProvider {
    FilePath ncurrent_directory;
    IMutableList<string> nknown_directories;
    IMutableList<string> nknown_files;
    [Borrowed] IWebClient nfetch_agent;
    [Borrowed] ThreadLock nlist_lock;
    public static HttpFileSystem Instance { get { return ninstance.GetInstance(); } }
    public override FilePath CurrentDirectory { get { return ncurrent_directory; } set { ncurrent_directory = value; } }
    public override FilePath[] Roots { get { return new FilePath[]{FilePath.Parse(""), FilePath.Parse("")}; } }
    public override void CreateDirectory(FilePath path) { throw ArchiveIoException.ForNoWriteAccess("HttpFileSystem.DirectoryCreate", path); }
    public override bool DeleteDirectory(FilePath path) { throw ArchiveIoException.ForNoWriteAccess("HttpFileSystem.DirectoryDelete", path); }

    public override bool DirectoryExists(FilePath path) {
        if (path == null) { return false; }
        string p = path.Normalize(false).ToUriString();
        nlist_lock.EnterLock();
        try {
            if (nknown_directories.Contains(p)) { return true; }
            if (nknown_files.Contains(p)) { return false; }
        }
        finally { nlist_lock.ExitLock(); }
        return true;
    }

    public override bool DeleteFile(FilePath path) { throw ArchiveIoException.ForNoWriteAccess("HttpFileSystem.FileDelete", path); }

    public override bool FileExists(FilePath path) {
        if (path == null) { return false; }
        string uri;
        FilePath prefix_path = path.Normalize(false);
        uri = prefix_path.ToUriString();
        nlist_lock.EnterLock();
        try {
            if (nknown_files.Contains(uri)) { return true; }
            if (nknown_directories.Contains(uri)) { return false; }
            while ((prefix_path = prefix_path.Parent()) != null) {
                if (nknown_directories.Contains(prefix_path.ToUriString())) { return false; }
            }
        }
        finally { nlist_lock.ExitLock(); }
        return nfetch_agent.HttpHead(uri).CompletelySuccessful;
    }

    public override FileHandle OpenFile(FilePath path, FileFlags flags)
    {
        if ((flags & FileFlags.MaskCreation) != 0) { throw ArchiveIoException.ForNoWriteAccess("HttpFileSystem.FileNew", path); }
        return new HttpFile(path.ToUriString(), nfetch_agent.Acquire(), path);
    }

    public override FilePath[] ListDirectories(FilePath path, string pattern = null, bool recurse = true) { throw ArchiveIoException.FromKind("HttpFileSystem.ListDirectories", path, FileErrorCode.IO_NotSupported); }

    public override FilePath[] ListFiles(FilePath path, string pattern = null, bool recurse = true) { throw ArchiveIoException.FromKind("HttpFileSystem.ListFiles", path, FileErrorCode.IO_NotSupported); }

    public override bool CanHandle(FilePath path) { return "http:" == path.NameOfBase || "https:" == path.NameOfBase; }

    public void Reset() {
    }

    public override FilePath Rename(FilePath path, string name) { throw ArchiveIoException.ForNoWriteAccess("HttpFileSystem.Rename", path); }
    
    protected override void ReleaseResources() {
        if (nfetch_agent != null) { nfetch_agent.Dispose(); nfetch_agent = null; }
        if (nlist_lock != null) { nlist_lock.Dispose(); nlist_lock = null; }
        ncurrent_directory = null;
        nknown_files = null;
        nknown_directories = null;
        base.ReleaseResources();
    }

    [Constructor] public HttpFileSystem() {
        nfetch_agent = new WebClient(null, null, null);
        nlist_lock = new ThreadLock();
        nknown_files = new KeyBuffer<string>(StringUtil.OrdinalEquality, StringUtil.OrdinalHash, 12);
        nknown_directories = new KeyBuffer<string>(StringUtil.OrdinalEquality, StringUtil.OrdinalHash, 12);
        ncurrent_directory = FilePath.Root.MakeDirectory("");
    }

    static readonly SingletonBase<HttpFileSystem> ninstance = new DefaultSingleton<HttpFileSystem>();
}
