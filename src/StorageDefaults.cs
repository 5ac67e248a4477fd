/// <summary>
/// Holds process-wide storage defaults: a pool size in megabytes, a shared NodeArray sized from it,
/// a fixed comparer per primitive type, and a lazily created pool of memory streams.
/// </summary>
internal static class StorageDefaults {

    public static int PoolSize {
        get {
            int size = configuredSize;
            if (size != 0) {
                return size; //config
            }
            return 96; //! 96M
        }
    }

    [Configure][Synchronized]
    internal static NodeArray GetSharedBuffer() {
        ThreadLock.lat();
        try {
            // With the default 96: 96 × 1048576 × 100 / 8192 = 1228800, and dividing by 115 gives
            // 10685 nodes.
            int size = (int)(PoolSize * 1048576L * 100L / 8192L / 115L);
            NodeArray io;
            if (sharedBuffer == null) {
                io = null;
            }
            else {
                io = (NodeArray)sharedBuffer.TryAcquire();
            }
            // A new buffer replaces the old one when none can be acquired, or when its node count
            // no longer matches the computed size.
            if (io == null || io.nodes.Length != size) {
                io?.Dispose();
                io = new NodeArray(size);
                sharedBuffer = io;
            }
            return io;
        }
        finally {
            ThreadLock.lau();
        }
    }

    [Configure]
    private static ObjectPool<MemoryDataStream> CreateStreamPool() {
        return MemoryDataStream.CreatePool("DatabaseUtil", 8192, 12);
    }

    /// <summary>
    /// Restores the default size of 96 and drops the shared buffer, so the next GetSharedBuffer
    /// builds a new one.
    /// </summary>
    internal static void Reset() {
        configuredSize = 0;
        sharedBuffer = null;
    }

    [Allocated]
    private static int configuredSize;
    [Allocated]
    private static NodeArray sharedBuffer;

    public static readonly IKeyComparer<bool> BoolComparer = new BoolSerializer();
    public static readonly IKeyComparer<float> FloatComparer = new FloatSerializer();
    public static readonly IKeyComparer<double> DoubleComparer = new DoubleSerializer();
    public static readonly IKeyComparer<short> ShortComparer = new ShortSerializer();
    public static readonly IKeyComparer<int> IntComparer = new IntSerializer();
    public static readonly IKeyComparer<long> LongComparer = new LongSerializer();
    public static readonly IKeyComparer<sbyte> SByteComparer = new SByteSerializer();

    internal static readonly SingletonBase<ObjectPool<MemoryDataStream>> PoolLazy = new FactorySingleton<ObjectPool<MemoryDataStream>>(new FactoryMethod<ObjectPool<MemoryDataStream>>(CreateStreamPool));

}
