/*
 * Base for library modules. Each instance registers itself when constructed and is identified by a
 * parsed Guid128. The ordered module list is built by draining a dependency graph of the
 * registered modules and stays cached until another module registers or ShutdownAll runs. StartAll
 * checks the licence, registers the shared res: memory file system, runs every InitializeModules
 * hook and then each Start, taking graph roots batch by batch. ShutdownAll drains leaves instead,
 * calls Shutdown and resets global registries. Static state is guarded by ThreadLock.
 */
using System;
using System.Diagnostics;

[ApiId("FD357685-3DA3-4998-8316-69ED17C6215E")]
internal abstract partial class TinmanModule : IDirectoryProvider, IComparable<TinmanModule>
{
    /// <summary>
    /// Incremented by modules' InitializeModules hooks and set back to zero by ShutdownAll.
    /// </summary>
    [Allocated]
    protected static int activeCount;

    [Allocated]
    private static IReadOnlyList<TinmanModule> modules;

    [Singleton]
    private static bool started;

    [Singleton]
    private static IIndexedList<TinmanModule> registered;

    [Singleton]
    private static MemoryFileSystem resources;

    public ConfigType[] Bindings
    {
        get
        {
            // Keeps only the config types whose Source is this exact instance, using a reference
            // comparison.
            ConfigType[] types = ConfigType.AllTypes;
            IIndexedList<ConfigType> result = new ArrayList<ConfigType>(12);
            foreach (ConfigType type in types) {
                if ((object)type.Source == (object)this) {
                    result.Add(type);
                }
            }

            return ((ISequence<ConfigType>)result).ToArray();
        }
    }

    public Guid128 Id
    {
        get
        {
            return id;
        }
    }

    [Indexed]
    public bool IsDebug
    {
        get
        {
            return isDebug;
        }
    }

    public FilePath SettingsDirectory
    {
        get
        {
            // Creates the directory on every access before returning it.
            FilePath path = this.SettingsDirectoryPath;
            PathExtensions.CreateDirectory(path);
            return path;
        }
    }

    [Configure]
    public static DependencyGraph<TinmanModule> CreateInitQueue()
    {
        ThreadLock.Enter();
        DependencyGraph<TinmanModule> graph, result;
        try {
            graph = new DependencyGraph<TinmanModule>(new Equality<TinmanModule>(Comparers<TinmanModule>.ByReference));
            if (registered != null) {
                TinmanModule[] snapshot;
                do {
                    snapshot = ((ISequence<TinmanModule>)registered).ToArray();
                    foreach (TinmanModule module in snapshot) {
                        graph.AddNode(module);

                        TinmanModule current = module;
                        // A fresh buffer for each module, so every module's dependencies are
                        // collected separately.
                        KeyBuffer<TinmanModule> buffer = new KeyBuffer<TinmanModule>(new Equality<TinmanModule>(Comparers<TinmanModule>.ByReference), new Selector<TinmanModule>(Comparers<TinmanModule>.ByReference), 12);
                        IMutableList<TinmanModule> dependencies = buffer;
                        current.CollectDependencies(buffer);
                        foreach (TinmanModule dependency in dependencies) {
                            graph.AddEdge(module, dependency);
                        }
                    }
                } while (registered.Length != snapshot.Length);
            }

            result = graph;
        }
        finally {
            ThreadLock.Exit();
        }

        return result;
    }

    public static TinmanModule Find(Guid128 id)
    {
        // Linear search over Modules, which builds the ordered list first if needed. Returns null
        // when no module has the id.
        IReadOnlyList<TinmanModule> list = Modules;
        for (int index = 0; index < list.Length; index++) {
            TinmanModule module = list.GetAt(index);
            if (module.Id.Equals(id)) {
                return module;
            }
        }

        return null;
    }

    public static IReadOnlyList<TinmanModule> Modules
    {
        get
        {
            // On first access, repeatedly takes the current roots of the graph as one batch
            // ordered with the default module comparer, and appends the batches until RemoveRoots
            // returns none. The result is cached in modules.
            ThreadLock.Enter();
            try {
                if (modules == null) {
                    IIndexedList<TinmanModule> list = new ArrayList<TinmanModule>(12);
                    DependencyGraph<TinmanModule> graph = CreateInitQueue();
                    try {
                        while (true) {
                            TinmanModule[] batch = graph.RemoveRoots(new Comparison2<TinmanModule>(DefaultComparers<TinmanModule>.Compare));
                            if (batch.Length == 0) {
                                break;
                            }

                            ((IMutableList<TinmanModule>)list).AddRange(batch, 0, -1);
                        }
                    }
                    finally {
                        // The graph is disposed even when building the list throws.
                        graph.Dispose();
                    }

                    modules = list;
                }

                return modules;
            }
            finally {
                ThreadLock.Exit();
            }
        }
    }

    public static bool IsStarted
    {
        get
        {
            return started;
        }
    }

    public static readonly LogChannel Logger = LogFactory.Create("Tinman.Core.TinmanModule");
    private bool initialized;
    private bool shutDown;
    private readonly Guid128 id;
    private bool isDebug;

    protected TinmanModule(string id)
    {
        // A malformed id is reported through ReportImpossible. If the handler returns, the id
        // keeps its default value.
        try {
            this.id = Guid128.Parse(id);
        }
        catch (ParseException e) {
            TinmanException.ReportImpossible("TinmanModule.TinmanModule", e);
        }

        ThreadLock.Enter();
        try {
            if (registered == null) {
                registered = new ArrayList<TinmanModule>(12);
                // The res: memory file system is registered for disposal when the application
                // domain unloads.
                resources = DisposableHelper<MemoryFileSystem>.RegisterDomainUnload(new MemoryFileSystem("res:"));
            }

            registered.Add(this);
            // Clearing the cache makes the next Modules access include this module.
            modules = null;
        }
        finally {
            ThreadLock.Exit();
        }
    }

    public static void StartAll()
    {
        // The licence must be unlocked before anything else starts.
        LicenceDomain.Instance.RequireUnlocked();
        FileSystemBase.RegisterFileSystem((FileSystemBase)resources);
        // All InitializeModules hooks run in Modules order before any module's Start.
        IReadOnlyList<TinmanModule> list = Modules;
        for (int index = 0; index < list.Length; index++) {
            list.GetAt(index).InitializeModules();
        }

        // A fresh graph is built because the one used for Modules was drained and disposed.
        ThreadLock.Enter();
        DependencyGraph<TinmanModule> graph;
        try {
            graph = CreateInitQueue();
        }
        finally {
            ThreadLock.Exit();
        }

        try {
            while (true) {
                // Batches are ordered by id. When RemoveRoots yields nothing, RemoveCycle is tried
                // so that modules caught in a cycle still start. An empty result from both ends
                // the loop.
                TinmanModule[] batch = graph.RemoveRoots(new Comparison2<TinmanModule>(CompareById));
                if (batch.Length == 0) {
                    batch = graph.RemoveCycle(new Comparison2<TinmanModule>(CompareById));
                }

                if (batch.Length == 0) {
                    break;
                }

                // Walks each batch from its last element to its first.
                for (int position = batch.Length - 1; position >= 0; position--) {
                    TinmanModule module = batch[position];
                    // The initialized flag makes Start run at most once until ShutdownAll clears
                    // it, and it also resets shutDown for the next shutdown.
                    if (!module.initialized) {
                        module.initialized = true;
                        module.shutDown = false;
                        module.Start();
                    }
                }
            }
        }
        finally {
            graph.Dispose();
        }

        started = true;
        // With both flags set, a warning lists every module with its own DEBUG or RELEASE mode.
        // Otherwise a single info line names the mode, and nothing is logged when neither flag is
        // set.
        bool debug = (PlatformInfo.Flags & PlatformFlags.Debug) != 0;
        bool release = (PlatformInfo.Flags & PlatformFlags.Release) != 0;
        if (debug & release) {
            if (global::Logger.IsWarnEnabled(Logger)) {
                CharArrayBuilder text = new CharArrayBuilder(32);
                text.Append("Using mixed DEBUG / RELEASE binaries:").Append(1);
                foreach (TinmanModule module in Modules) {
                    text.Append("- ").Append(module).Append(" : ").Append(module.isDebug ? "DEBUG" : "RELEASE").Append(1);
                }

                global::Logger.Warn(Logger, text.ToString().Trim());
            }

            return;
        }

        if (debug) {
            if (global::Logger.IsInfoEnabled(Logger)) {
                global::Logger.Info(Logger, "Using DEBUG binaries.");
                return;
            }

            return;
        }

        if (release && global::Logger.IsInfoEnabled(Logger)) {
            global::Logger.Info(Logger, "Using RELEASE binaries.");
            return;
        }

        return;
    }

    internal FilePath SettingsDirectoryPath
    {
        // Resolves to LocalApplicationData/Tinman3D/<module name>/ with a trailing separator. A
        // PlatformNotSupportedException or a null parse result is turned into an
        // ArchiveIoException.
        get
        {
            FilePath folder;
            try {
                folder = FilePath.Parse(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData));
            }
            catch (System.PlatformNotSupportedException) {
                folder = null;
            }

            if (folder == null) {
                throw ArchiveIoException.ForFileError("TinmanModule.SettingsInternal", "Failed to get settings directory.");
            }

            return folder.Child("Tinman3D").Child(this.ModuleInfo.ModuleName).WithTrailingSeparator(true);
        }
    }

    [Cleanup]
    public static void ShutdownAll()
    {
        // The stopped state and the null handler are set before teardown, so any Report during
        // shutdown throws BadStateException.
        started = false;
        TinmanException.SetHandler(null);
        ThreadLock.Enter();
        DependencyGraph<TinmanModule> graph;
        try {
            // Clears the cached list and the active count under the lock. The registered list is
            // kept, so the graph still holds every module.
            modules = null;
            activeCount = 0;
            graph = CreateInitQueue();
        }
        finally {
            ThreadLock.Exit();
        }

        try {
            while (true) {
                // Drains leaf batches, the opposite end from the root batches StartAll uses,
                // ordered by id and with the same RemoveCycle fallback.
                TinmanModule[] batch = graph.RemoveLeaves(new Comparison2<TinmanModule>(CompareById));
                if (batch.Length == 0) {
                    batch = graph.RemoveCycle(new Comparison2<TinmanModule>(CompareById));
                }

                if (batch.Length == 0) {
                    break;
                }

                foreach (TinmanModule module in batch) {
                    // The shutDown flag makes Shutdown run at most once, and clearing initialized
                    // lets a later StartAll start the module again.
                    if (!module.shutDown) {
                        module.shutDown = true;
                        module.initialized = false;
                        module.Shutdown();
                    }
                }
            }
        }
        finally {
            graph.Dispose();
        }

        // Setting PlatformFlags back to None lets UpdateBuildFlags recompute the flags after the
        // next start.
        SingletonRegistry.ResetAll();
        FileSystemBase.ClearRegistry();
        PlatformInfo.PlatformFlags = PlatformFlags.None;
    }

    /// <summary>
    /// Computes PlatformInfo.PlatformFlags once and returns early when they are already set. Debug
    /// is added if any registered module is debug, Release if any is not, and Debugger if a
    /// debugger is attached. For example, two debug modules and one release module give Debug and
    /// Release. With no modules the flags stay None, so a later call tries again.
    /// </summary>
    internal static void UpdateBuildFlags()
    {
        ThreadLock.Enter();
        try {
            PlatformFlags flags;
            if ((flags = PlatformInfo.PlatformFlags) != PlatformFlags.None) {
                return;
            }

            if (registered == null) {
                return;
            }

            foreach (TinmanModule module in registered) {
                if (module.IsDebug) {
                    flags |= PlatformFlags.Debug;
                }
                else {
                    flags |= PlatformFlags.Release;
                }
            }

            if (flags == PlatformFlags.None) {
                return;
            }

            if (System.Diagnostics.Debugger.IsAttached) {
                flags |= PlatformFlags.Debugger;
            }

            PlatformInfo.PlatformFlags = flags;
        }
        finally {
            ThreadLock.Exit();
        }
    }

    /// <summary>
    /// Orders modules by id, giving StartAll and ShutdownAll a stable order within each batch.
    /// </summary>
    private static int CompareById(TinmanModule left, TinmanModule right)
    {
        return left.Id.CompareTo(right.Id);
    }

    /// <summary>
    /// Compares by module name first, then by major version, then by minor version.
    /// </summary>
    public int CompareTo(TinmanModule other)
    {
        int result;
        if ((result = StringUtil.Compare(this.ModuleInfo.ModuleName, other.ModuleInfo.ModuleName)) != 0) {
            return result;
        }

        if ((result = ArrayUtil.Compare(this.ModuleInfo.VersionMajor, other.ModuleInfo.VersionMajor)) != 0) {
            return result;
        }

        return ArrayUtil.Compare(this.ModuleInfo.VersionMinor, other.ModuleInfo.VersionMinor);
    }

    [Hook]
    public virtual void InitializeModules()
    {
    }

    protected abstract void CollectDependencies(IMutableList<TinmanModule> dependencies);

    public FilePath GetResourcePath(string path)
    {
        return this.GetResourcePath(FilePath.Parse(path));
    }

    public FilePath GetResourcePath(FilePath path)
    {
        // Strips any leading separator and root from the path, then places it under res: and a
        // folder named after the module.
        return FilePath.Root.WithRoot("res:").Child(this.ModuleInfo.ModuleName).Combine(path.RemoveLeadingSeparator().RemoveRoot());
    }

    public override string ToString()
    {
        return this.Describe(false);
    }

    /// <summary>
    /// The short form is 'name vMajor.Minor', e.g. 'M v3.1' for name M, major 3 and minor 1. The
    /// detailed form appends ' - ' and the build date.
    /// </summary>
    public string Describe(bool detailed)
    {
        ModuleVersion version = this.ModuleInfo;
        if (detailed) {
            return TextBuilder.CreateWriter("# v#.# - #").With(version.ModuleName, default(TextEscaper)).With((long)version.VersionMajor, NumberStyle.Default).With((long)version.VersionMinor, NumberStyle.Default).Format(version.BuildDate, default(TextEscaper));
        }

        return TextBuilder.CreateFormatter("# v#.#").With(version.ModuleName, default(TextEscaper)).With((long)version.VersionMajor, NumberStyle.Default).Format((long)version.VersionMinor, NumberStyle.Default);
    }

    [Hook]
    protected virtual void WriteDiagnostics(CodeWriter writer)
    {
    }

    [Hook]
    protected virtual void Start()
    {
    }

    [Hook]
    protected virtual void Shutdown()
    {
    }

    /// <summary>
    /// Looks up the embedded manifest resource whose name is the res: path without its root, with
    /// slashes and backslashes turned into dots. For example, module M and path data/a.zip give
    /// 'M.data.a.zip'. Any exception or a missing resource logs at debug level and returns false.
    /// With archive set, every entry is extracted under the resource path with its extension
    /// removed. Otherwise the raw bytes are added at the resource path.
    /// </summary>
    protected bool LoadResource(string path, bool archive = false)
    {
        FilePath resourcePath = this.GetResourcePath(path);
        string resourceName = resourcePath.RemoveRoot().RemoveLeadingSeparator().ToString().Replace('/', '.').Replace('\\', '.');
        ByteBuffer data;
        try {
            data = ByteBuffer.TryFromStream(this.GetType().Assembly.GetManifestResourceStream(resourceName));
        }
        catch (System.Exception) {
            data = null;
        }

        if (data == null) {
            if (global::Logger.IsDebugEnabled(Logger)) {
                global::Logger.Debug(Logger, TextBuilder.CreateEncoder("Missing resource: [#/#]").With(this.ModuleInfo.ModuleName, default(TextEscaper)).Format(path, default(TextEscaper)));
            }

            return false;
        }

        if (archive) {
            MemoryDataStream stream = MemoryDataStream.FromBuffer(data);
            try {
                IReadOnlyList<string> entries;
                FilePath folder = resourcePath.RemoveExtension('.');
                // Saving and restoring the position leaves the stream where it was after listing
                // the entries.
                stream.PushPosition();
                entries = BufferedStreamFactory.ListEntries((BinaryStream)stream);
                stream.PopPosition();
                for (int index = 0; index < entries.Length; index++) {
                    string entry = entries.GetAt(index);
                    FilePath target = folder.Combine(FilePath.Parse(entry));
                    // Each entry is opened on its own view that is reset to position 0.
                    BinaryStream view = stream.ToDataStream();
                    view.Position = 0L;
                    resources.AddFile(target, BufferedStreamFactory.OpenEntry(view, entry).ToBuffer());
                }
            }
            finally {
                stream.Dispose();
            }
        }
        else {
            resources.AddFile(resourcePath, data);
        }

        return true;
    }
}
