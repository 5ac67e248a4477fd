/*
 * Holds terrain settings and the resources built from them, and hands out canvases through
 * Acquire. The file cache is opened on the first Acquire when a cache path is set, and
 * ResolveCache hands it to a file only if the filter accepts the handle. ReleaseResources disposes
 * the cache, the provider and both canvases, then drops every other reference.
 */
using System;

#pragma warning disable 0162
#pragma warning disable 0429
#pragma warning disable 0219
#pragma warning disable 1591

#region Types

internal sealed class TerrainLayer : DisposableBase, IDescribable, ICanvasProvider
{
    #region Constructor

    public TerrainLayer() : base(false)
    {
        layerNames = new OrderedTreeSet<String>(StringUtil.Comparer, 12);
        filter = new Filter<FileHandle>(TerrainLayer.IsAcceptable);
        // The cache size is in megabytes; EnsureCache multiplies by 1024 twice, so the default of
        // 1024 gives 1073741824 bytes.
        cacheSizeMb = 1024L;
        imageryCache = new CacheSettings(1024, 25, 0);
        exportFlags = ExportFlags.Default;
        elevationCache = new CacheSettings(1024, 25, 0);
        lookup = new RankedTreeMap<string, LayerEntry>(StringUtil.Comparer, 12);
        memoryBudget = 2097152;
    }

    #endregion
    #region Fields

    internal IArrayList<String> layerNames;

    [Borrowed]
    internal DatasetFileCache cache;

    private Filter<FileHandle> filter;

    private long cacheSizeMb;

    private FilePath cachePath;

    [Borrowed]
    private HeightmapProvider provider;

    private CacheSettings imageryCache;

    private FilePath imageryPath;

    private ExportFlags exportFlags;

    [Borrowed]
    private ILayerCanvas texture;

    private IMathModel model;

    [Borrowed]
    private ILayerCanvas heightmap;

    private IElementSink sink;

    internal IPairDeque<string, LayerEntry> lookup;

    private CacheSettings elevationCache;

    private FilePath elevationPath;

    private int memoryBudget;

    #endregion
    #region Methods

    [HotPath]
    public static bool IsAcceptable(FileHandle handle)
    {
        // Accepts only non-null handles that are still open.
        return handle != null && !handle.IsClosed;
    }

    private void EnsureCache()
    {
        // The cache is opened once and later calls keep it. Without a cache path nothing is
        // opened, and ResolveCache returns null.
        if (cache == null && cachePath != null)
            cache = DatasetFileCache.OpenOrCreate(PathExtensions.CreateParentDirectory(cachePath), this.cacheSizeMb * 1024L * 1024L);
    }

    private DatasetFileCache ResolveCache(FileHandle handle)
    {
        // After release the filter is null, so every handle then gets no cache.
        if (filter == null || !filter(handle))
            return null;
        return cache;
    }

    #endregion
    #region ICanvasProvider Members

    public ISurfaceCanvas Acquire(FilePath path, bool shared = true)
    {
        this.EnsureCache();
        return BaseLayer.Default.Open(path, shared, new ContextCallback(this.ResolveCache));
    }

    #endregion
    #region DisposableBase Members

    public void RegisterHeightmap(ErrorCollector errors)
    {
        // Reports a required-setting error under the key TerrainHeightmap when no heightmap canvas
        // is set.
        if (heightmap == null)
            errors.Add("TerrainHeightmap", ConfigMessageFactory.Required(), null);
    }

    protected override void ReleaseResources()
    {
        // Each disposed member is set to null, so a second release does not dispose it again.
        if (cache != null)
        {
            cache.Dispose();
            cache = null;
        }
        if (provider != null)
        {
            provider.Dispose();
            provider = null;
        }
        if (texture != null)
        {
            texture.Dispose();
            texture = null;
        }
        if (heightmap != null)
        {
            heightmap.Dispose();
            heightmap = null;
        }
        layerNames = null;
        filter = null;
        cachePath = null;
        imageryCache = null;
        imageryPath = null;
        model = null;
        sink = null;
        lookup = null;
        elevationCache = null;
        elevationPath = null;
        base.ReleaseResources();
    }

    #endregion
}


#endregion
