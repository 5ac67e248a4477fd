/*
 * Diagnostics module registered under a fixed id, reporting CoreModuleVersion as its version and
 * depending on no other module. InitializeModules increments the shared active count and calls
 * Initialize on a long fixed list of static descriptors, loggers and registries. Start brings up
 * the task pool. Shutdown stops the task pool and resets a series of process-wide caches and
 * switches. WriteDiagnostics prints a fixed table of platform, memory and path values. MixSeed
 * folds the build-mode flags into a seed.
 */
using System;

internal sealed class DiagnosticsModule : TinmanModule
{
    public override ModuleVersion ModuleInfo
    {
        get
        {
            return CoreModuleVersion.Instance;
        }
    }

    /// <summary>
    /// Creating this instance runs the private constructor, whose base call parses the id and adds
    /// the module to TinmanModule's registered list.
    /// </summary>
    [Singleton]
    public static readonly DiagnosticsModule Instance = new DiagnosticsModule();

    /// <summary>
    /// Left empty, so CreateInitQueue adds no dependency edges from this module.
    /// </summary>
    protected override void CollectDependencies(IMutableList<TinmanModule> dependencies)
    {
    }

    public override void InitializeModules()
    {
        // This is the counter shared through TinmanModule, and ShutdownAll sets it back to zero.
        TinmanModule.activeCount++;
        // StartAll runs every module's InitializeModules before any Start, so these Initialize
        // calls all run in this fixed order before the task pool starts.
        DataCache.Log.Initialize();
        NameNormalizer.ConfigLog.Initialize();
        ClassConfigValue.Logger.Initialize();
        BlockNode.Descriptor.Initialize();
        BlockNode.StyleDescriptor.Initialize();
        SidebarNode.Descriptor.Initialize();
        ExampleNode.Descriptor.Initialize();
        LiteralNode.Descriptor.Initialize();
        SeparatorNode.Descriptor.Initialize();
        ImageContentNode.Descriptor.Initialize();
        LinkNode.Descriptor.Initialize();
        SectionNode.Descriptor.Initialize();
        ListItemNode.Descriptor.Initialize();
        ParagraphNode.Descriptor.Initialize();
        LineBreakNode.Descriptor.Initialize();
        MonospaceNode.Descriptor.Initialize();
        QuoteNode.Descriptor.Initialize();
        TextNode.Descriptor.Initialize();
        ArrayBuilder.Log.Initialize();
        HttpFileSystem.Instance.Reset();
        LocalFileSystem.log.Initialize();
        VirtualFileSystem.Factory.Initialize();
        VirtualFileSystem.Logger.Initialize();
        VirtualFileSystemFactory.ConfigLogger.Initialize();
        VirtualPathMapping.Factory.Initialize();
        VirtualPathMapping.UsageFactory.Initialize();
        FilePath.Log.Initialize();
        WebClient.Log.Initialize();
        LicenceDomain.Log.Initialize();
        CodeStyle.Descriptor.Initialize();
        MatrixCodec.Descriptor.Initialize();
        MatrixCodec.ArrayDescriptor.Initialize();
        MatrixCodec.Log.Initialize();
        Converter.Descriptor.Initialize();
        Converter.ArrayDescriptor.Initialize();
        Converter.Log.Initialize();
        ByteBuffer.ByteOrderRegistry.Initialize();
        DisposableBase.TypeTag.Initialize();
        NativeLibraryBase.Log.Initialize();
        NativeLibraryBase.LogAddSearchPath.Initialize();
        ObjectPoolBase.ObjectPoolLog.Initialize();
        Operation.Registry.Initialize();
        CopyOperation.CopyTypeInfo.Initialize();
        DeleteOperation.Logger.Initialize();
        TaskItemVoid.VoidResultType.Initialize();
        Job.LogChannel.Initialize();
        ErrorDump.Descriptor.Initialize();
        TinmanModule.Logger.Initialize();
        PackedColor.BaseColors.Initialize();
        PackedColor.NamedColors.Initialize();
        PackedColor.ColorOperations.Initialize();
    }

    protected override void WriteDiagnostics(CodeWriter writer)
    {
        // Each template has one or more # marks that receive the formatted values. PoolSize is
        // written as is. The memory figures are shifted right by 20 bits to turn bytes into
        // megabytes, e.g. 3221225472 >> 20 = 3072 MB.
        writer.WriteLine(TextBuilder.CreateParser("DatabaseUtil.Cache   : # MB").Format((long)StorageDefaults.PoolSize, NumberStyle.Default));
        writer.WriteLine(TextBuilder.CreateParser("LowLevel.Is64Bit     : #").Format(PlatformInfo.Is64Bit));
        writer.WriteLine(TextBuilder.CreateParser("LowLevel.IsDebug     : #").Format(PlatformInfo.IsPlatformFlagged));
        writer.WriteLine(TextBuilder.CreateParser("LowLevel.Language    : #").Format(PlatformInfo.ImplementationLanguage, default(TextEscaper)));
        writer.WriteLine(TextBuilder.CreateParser("LowLevel.MemoryTotal : # MB").Format(PlatformInfo.TotalMemory >> 20, NumberStyle.Default));
        writer.WriteLine(TextBuilder.CreateParser("LowLevel.MemoryUsed  : # MB").Format(PlatformInfo.WorkingSetBytes >> 20, NumberStyle.Default));
        writer.WriteLine(TextBuilder.CreateParser("LowLevel.Platform    : #").Format(PlatformInfo.RuntimeName, default(TextEscaper)));
        writer.WriteLine(TextBuilder.CreateParser("LowLevel.Processors  : #").Format((long)PlatformInfo.ProcessorCount, NumberStyle.Default));
        writer.WriteLine(TextBuilder.CreateParser("Path.Home            : #").Format(FilePath.UserHome.ToString(), default(TextEscaper)));
        writer.WriteLine(TextBuilder.CreateParser("Path.Temp            : #").Format(FilePath.TempDirectory.ToString(), default(TextEscaper)));
    }

    protected override void Start()
    {
        // StartAll runs this at most once per start cycle, after all InitializeModules hooks.
        TaskPool.Initialize();
    }

    protected override void Shutdown()
    {
        // The task pool is stopped first. After that, global caches and registries are cleared and
        // leak tracking and lock profiling and timing are switched off, so a later StartAll begins
        // from their defaults.
        TaskPool.Shutdown();
        ConfigType.ResetRegistry();
        ComponentFormats.Reset();
        ByteBuffer.ResetNativeByteOrder();
        StorageDefaults.Reset();
        Guid128.ResetCache();
        ConfigCache.Reset();
        PlatformInfo.ResetCache();
        StringUtil.ResetCache();
        MemoryTracker.Reset();
        DisposableBase.LeakTrackingEnabled = false;
        ThreadLock.ProfilingEnabled = false;
        ThreadLock.TimingEnabled = false;
    }

    /// <summary>
    /// The base constructor parses this id string and registers the module. Color is initialized
    /// when the singleton is created, before any InitializeModules call.
    /// </summary>
    private DiagnosticsModule() : base("485EF610-8EFC-4288-A8E6-0A6822F3F09B")
    {
        Color.Initialize();
    }

    /// <summary>
    /// First makes sure PlatformInfo.PlatformFlags has been computed from the registered modules.
    /// It then XORs the seed with two fixed constants, plus a third one only when the Debugger or
    /// Debug flag is set. Debug and release runs therefore derive different seeds from the same
    /// input, while the same seed and flags always give the same result.
    /// </summary>
    [HotPath]
    internal static long MixSeed(long seed)
    {
        TinmanModule.UpdateBuildFlags();
        seed ^= 1557264390976850970L;
        if ((PlatformInfo.PlatformFlags & (PlatformFlags.Debugger | PlatformFlags.Debug)) != 0) {
            seed ^= 2162110866125112879L;
        }

        seed ^= 8424451918912834916L;
        return seed;
    }
}
