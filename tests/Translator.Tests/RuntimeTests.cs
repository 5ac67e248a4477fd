using System;
using System.Collections.Generic;
using Xunit;

public class RuntimeTests
{
    [Fact]
    public void CircularEnumeratorWrapsPastArrayEnd()
    {
        IEnumerator<int> items = new CircularArrayEnumerator<int>(new[] { 1, 2, 3, 4 }, 2, 4);
        var seen = new List<int>();
        while (items.MoveNext())
        {
            seen.Add(items.Current);
        }
        Assert.Equal(new[] { 3, 4, 1, 2 }, seen);
    }

    [Fact]
    public void DelegateFactoryCreatesThroughDelegate()
    {
        int calls = 0;
        Handle<object> factory = ObjectFactory<object>.CreateFromDelegate(() => { calls++; return new object(); });
        Assert.NotSame(factory.Create(), factory.Create());
        Assert.Equal(2, calls);
    }

    private sealed class Resource : DisposableBase
    {
        public int Releases;
        protected override void ReleaseResources()
        {
            Releases++;
            base.ReleaseResources();
        }
    }

    [Fact]
    public void IntHashTablesPutTouchGrowAndClear()
    {
        var table = new IntHashTable();
        for (int i = 0; i < 600; i++)
            table.Put(i, i * 2);
        Assert.Equal(600, table.Count);
        Assert.Equal(1198, table.Get(599));
        Assert.Equal(table.IndexOf(7), table.Touch(7, 99));
        Assert.Equal(14, table.Get(7));
        Assert.Equal(-1, table.IndexOf(1000));
        var copy = new IntHashTable();
        copy.AddAll(table);
        Assert.Equal(400, copy.Get(200));
        table.Clear();
        Assert.Equal(5, table.Get(3, 5));
        table.Put(3, 1);
        Assert.Equal(1, table.Get(3));
        var longs = new LongIntHashTable();
        longs.Put(1L << 40, 9);
        Assert.Equal(9, longs.Get(1L << 40));
        longs.Clear();
        Assert.Equal(-1, longs.Get(1L << 40, -1));
    }

    [Fact]
    public void OrderedTreeSetKeepsOrder()
    {
        var set = new OrderedTreeSet<int>((a, b) => a.CompareTo(b));
        foreach (int v in new[] { 50, 20, 80, 10, 30, 70, 90, 60, 40 })
            Assert.True(set.Add(v));
        Assert.False(set.Add(30));
        Assert.True(set.Remove(20));
        Assert.False(set.Contains(20));
        Assert.Equal(new[] { 30, 40, 50, 60 }, set.RangeToArray(25, 65));
        Assert.Equal(4, set.CountRange(25, 65));
        Assert.Equal(10, set.PopMin());
        Assert.Equal(90, set.Max);
        Assert.Equal(7, set.Count);
    }

    [Fact]
    public void GridGrowsAndCubicFilterFollowsLinearData()
    {
        var grid = new Grid2<string>();
        grid.SetCell(1, 0, "a");
        grid.SetCell(3, 2, "b");
        Assert.Equal("a", grid.GetCell(1, 0));
        Assert.Equal("b", grid.GetCell(3, 2));
        Assert.Null(grid.GetCell(9, 9));
        int[] samples = new int[16];
        for (int i = 0; i < 16; i++)
            samples[i] = 10 * (i % 4) + 100 * (i / 4);
        Assert.Equal(165, InterpolationFilters.CubicInterpolate(samples, 0, 1, 4, 32768, 32768));
        Assert.Equal(HashCodeCombiner.CombineString("Tile_A", 7, false), HashCodeCombiner.CombineString("tile_a", 7, false));
        Assert.NotEqual(HashCodeCombiner.CombineString("Tile_A"), HashCodeCombiner.CombineString("tile_a"));
    }

    [Fact]
    public void LruCacheEvictsLeastRecentlyUsed()
    {
        var cache = new LruCache<int>(2, null, -1);
        Assert.Equal(-1, cache.Fetch(10));
        Assert.Equal(-2, cache.Fetch(20));
        Assert.Equal(0, cache.Fetch(10));
        Assert.Equal(-2, cache.Fetch(30));
        Assert.Equal(-1, cache.IndexOf(20));
        cache.Lock(0);
        Assert.Equal(-2, cache.Fetch(40));
        Assert.Equal(0, cache.IndexOf(10));
        cache.Unlock(0);
        Assert.Equal(-2, cache.Fetch(50));
        Assert.Equal(-1, cache.IndexOf(40));
    }

    [Fact]
    public void RemoveWhereReportsOnlyActualRemovals()
    {
        var list = new ArrayList<int>(12);
        list.Add(1);
        list.Add(2);
        list.Add(3);
        Assert.False(list.RemoveWhere(x => x > 5));
        Assert.True(list.RemoveWhere(x => x == 2));
        Assert.Equal(new[] { 1, 3 }, list.ToArray());
    }

    [Fact]
    public void PoolsReuseReturnedObjects()
    {
        var pool = new ObjectPool<object>("test", ObjectFactory<object>.CreateFromDelegate(() => new object()), 1);
        object a = pool.TakeLocked(), b = pool.TakeLocked();
        pool.ReturnLocked(a);
        pool.ReturnLocked(b);
        Assert.Same(a, pool.TakeLocked());
        Assert.NotSame(b, pool.TakeLocked());
        var simple = new SimplePool<object>(ObjectFactory<object>.CreateFromDelegate(() => new object()), 1);
        object c = simple.Take();
        simple.Return(c);
        Assert.Same(c, simple.Take());
    }

    [Fact]
    public void DisposableReleasesAfterLastAcquire()
    {
        var item = new Resource();
        item.Acquire();
        item.Dispose();
        Assert.Equal(0, item.Releases);
        item.Dispose();
        Assert.Equal(1, item.Releases);
        Assert.Null(item.TryAcquire());
        Assert.ThrowsAny<Exception>(() => item.Acquire());
        var children = new DisposableCollection();
        var child = new Resource();
        children.Add(child);
        children.Dispose();
        Assert.Equal(1, child.Releases);
    }

    [Fact]
    public void ErrorInfoFollowsInnerExceptions()
    {
        var info = ErrorInfo.FromException("Core", new InvalidOperationException("outer", new ArgumentException("inner")));
        Assert.Equal("outer", info.Message);
        ErrorInfo cause = Assert.Single(info.Causes);
        Assert.Equal("inner", cause.Message);
        Assert.Empty(cause.Causes);
        Assert.Contains("inner", info.Format(9));
    }

    [Fact]
    public void UnitsConvertAndDivide()
    {
        Assert.Equal(5000, Unit.Millisecond.ConvertTo(5, Unit.Microsecond), 6);
        Assert.True(double.IsNaN(Unit.Bit.ConvertTo(1, Unit.Second)));
        Unit rate = Unit.Megabit.Divide(Unit.Second);
        Assert.Equal("Mb/s", rate.ToString());
        Assert.Equal(1024, rate.ConvertTo(1, Unit.Kilobit.Divide(Unit.Second)), 6);
        Assert.Equal(0.001, Unit.Millisecond.Divide(Unit.Second).ConvertTo(1, Unit.Unitless), 9);
        Assert.Equal(330, WrapOrClamp.CreateWrapping(360).Normalize(-30));
        Assert.Equal(360, WrapOrClamp.CreateWrapping(360).Normalize(720));
        Assert.Equal(10, WrapOrClamp.Create(10).Normalize(12));
        Assert.Equal(-1, WrapOrClamp.CreateNonWrapping(10).Normalize(-5));
    }
    private sealed class CountingWork : Callback
    {
        public int Runs;
        public override void Execute(RunContext context) => Runs++;
    }

    [Fact]
    public void ChangeNotifierCallsCurrentHandlers()
    {
        var notifier = new ChangeNotifier();
        var seen = new List<object>();
        Callback2 first = v => seen.Add("1:" + v), second = v => seen.Add("2:" + v);
        notifier.AddHandler(first);
        notifier.AddHandler(second);
        notifier.Notify("a");
        notifier.RemoveHandler(first);
        notifier.Notify("b");
        Assert.Equal(new object[] { "1:a", "2:a", "2:b" }, seen);
        var typed = new TypedChangeNotifier<string>();
        string got = null;
        typed.AddTypedHandler(v => got = v);
        typed.NotifyTyped("t");
        Assert.Equal("t", got);
    }

    [Fact]
    public void TinmanExceptionChainsCauseAndReportsThroughHandler()
    {
        var error = TinmanException.Create("Core.A", "top", ErrorInfo.Create("Core.B", "cause", null));
        Assert.Equal("top / cause", error.Message);
        Assert.Equal("An unexpected error has occurred.", TinmanException.Create("Core.A").Message);
        Assert.Equal("cause", Assert.Single(TinmanException.FromNative("N", new Exception("cause")).Info.Causes).Message);
        Assert.ThrowsAny<Exception>(() => TinmanException.Report("Core.A", "bad"));
    }

    [Fact]
    public void JobRunsWorkOnItsThread()
    {
        var work = new CountingWork();
        Job job = Job.Create("test-job", work);
        job.Start();
        Assert.True(job.Join());
        Assert.Equal(1, work.Runs);
        Job idle = Job.Create("idle", new CountingWork());
        idle.Prepare();
        Assert.True(idle.Join(false));
    }

    private static readonly object PoolGate = new object();

    internal static void EnsureTaskPool()
    {
        lock (PoolGate)
        {
            if (TaskPool.TryGetInstance() == null)
                TaskPool.Initialize();
        }
    }

    [Fact]
    public void WorkFactorySubmitsAndQueuesInOrder()
    {
        EnsureTaskPool();
        var square = (WorkFactory<int, int>)WorkFactory<int, int>.Create(x => x * x, "square");
        Assert.Equal(49, square.Submit(7).Finish());
        WorkQueue<int, int> queue = square.CreateQueue(true, true);
        var queued = (ResultQueue<int, int>)queue;
        for (int i = 1; i <= 4; i++)
            queued.Add(i);
        Assert.Equal(new[] { 1, 4, 9, 16 }, new[] { queued.Take(), queued.Take(), queued.Take(), queued.Take() });
        Assert.True(queued.IsEmpty);
        int total = 0;
        var jobs = (JobFactory<int>)JobFactory<int>.Create(x => System.Threading.Interlocked.Add(ref total, x), "add");
        jobs.Schedule(5);
        // WaitUntilDone counts an item that isn't tracked yet as done, so the sum is awaited instead.
        Assert.True(System.Threading.SpinWait.SpinUntil(() => System.Threading.Volatile.Read(ref total) == 5, 5000));
    }

    [Fact]
    public void FileOperationsCopyChecksumAndDeleteInSequence()
    {
        var dir = System.IO.Directory.CreateTempSubdirectory();
        string Local(string name) => System.IO.Path.Combine(dir.FullName, name);
        System.IO.File.WriteAllBytes(Local("a.bin"), new byte[] { 1, 2, 3, 4, 5 });
        System.IO.File.WriteAllBytes(Local("b.bin"), new byte[] { 9 });
        System.IO.File.WriteAllText(Local("c.txt"), "keep");
        var copy = (Operation)Operation.CreateCopy(FilePath.Parse(Local("*.bin")), FilePath.Parse(Local("out")));
        Drawing all = ((Operation)copy.ThenSequential(Operation.CreateChecksum(FilePath.Parse(Local("a.bin")))))
            .ThenSequential(Operation.CreateDelete(FilePath.Parse(Local("*.bin"))));
        var progress = new ProgressCounter();
        all.Execute(progress);
        Assert.Null(progress.TakeError());
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, System.IO.File.ReadAllBytes(Local("out/a.bin")));
        Assert.Equal(new byte[] { 9 }, System.IO.File.ReadAllBytes(Local("out/b.bin")));
        Assert.Equal("7cfdd07889b3295d6a550914ab35e068 *a.bin", System.IO.File.ReadAllText(Local("a.md5")).ToLowerInvariant());
        Assert.False(System.IO.File.Exists(Local("a.bin")));
        Assert.True(System.IO.File.Exists(Local("c.txt")));
        dir.Delete(true);
    }

    [Fact]
    public void ErrorDumpWritesSectionsToFile()
    {
        var dir = System.IO.Directory.CreateTempSubdirectory();
        ErrorDump dump = ErrorDump.Create(Guid.NewGuid().ToString());
        dump.BeginSection("log").WriteString("first line");
        FilePath file = dump.WriteDumpFile(FilePath.Parse(dir.FullName));
        Assert.True(System.IO.File.Exists(file.ToString()));
        Assert.True(new System.IO.FileInfo(file.ToString()).Length > 20);
        dir.Delete(true);
    }
    [Fact]
    public void LicenceGateBlocksModuleStartWithoutKey()
    {
        string digits = new string('7', 100);
        Assert.Equal(digits, LicenceDomain.NormalizeKey(digits.Insert(50, " \n").Insert(10, " ")));
        Assert.Null(LicenceDomain.NormalizeKey(new string('7', 99)));
        Assert.False(LicenceDomain.Instance.HasValidKey());
        Assert.ThrowsAny<TinmanException>(() => LicenceDomain.Instance.RequireUnlocked());
        Assert.ThrowsAny<TinmanException>(() => TinmanModule.StartAll());
        Assert.False(TinmanModule.IsStarted);
    }
    [Fact]
    public void ParallelCopiesCountFullProgress()
    {
        EnsureTaskPool();
        var dir = System.IO.Directory.CreateTempSubdirectory();
        string Local(string name) => System.IO.Path.Combine(dir.FullName, name);
        System.IO.File.WriteAllBytes(Local("a.bin"), new byte[1000]);
        System.IO.File.WriteAllBytes(Local("b.bin"), new byte[3000]);
        var first = (Operation)Operation.CreateCopy(FilePath.Parse(Local("a.bin")), FilePath.Parse(Local("c.bin")), false, false, false);
        Drawing both = first.ThenParallel(Operation.CreateCopy(FilePath.Parse(Local("b.bin")), FilePath.Parse(Local("d.bin")), false, false, false));
        var progress = new ProgressCounter();
        both.Execute(progress);
        Assert.Null(progress.TakeError());
        Assert.Equal(progress.Counts.Second, progress.Counts.First);
        Assert.Equal(3000, new System.IO.FileInfo(Local("d.bin")).Length);
        Assert.Equal(1000, new System.IO.FileInfo(Local("c.bin")).Length);
        dir.Delete(true);
    }

    private sealed class FailingWork : DisposableBase, Drawing
    {
        public string Name => "Failing";
        public int Priority => 50;
        public bool IsCancelled => false;
        public void Cancel() { }
        public ConfigValue ToConfig() => null;
        public void Execute(IProgress progress) => throw new InvalidOperationException("failed");
    }

    [Fact]
    public void ParallelDrainKeepsTheErrorOfAnotherCallersJob()
    {
        var scheduler = new ParallelScheduler();
        var other = new ProgressAggregator(scheduler.Gate, new ProgressCounter());
        scheduler.Enqueue(new FailingWork(), other);
        // Another caller drains until the failed job has finished and left the scheduler.
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (!other.HasErrors && watch.ElapsedMilliseconds < 5000)
            scheduler.DrainFor(new ProgressCounter());
        Assert.True(other.HasErrors);
    }

    [Fact]
    public void BlockCompressedLayersAreRentedBackBySizeAndChannels()
    {
        BlockCompressedLayer layer = BlockCompressedLayer.Rent(8, 8, 3);
        layer.MarkDirty();
        Assert.NotSame(layer, BlockCompressedLayer.Rent(8, 8, 4));
        Assert.Same(layer, BlockCompressedLayer.Rent(8, 8, 3));
    }

    [Fact]
    public void DimensionCounterAveragesInItsOwnUnit()
    {
        var parent = new Dimension("Net", Unit.Unknown);
        var latency = new Dimension("Latency", Unit.Second, 3, parent);
        Assert.Equal("Net.Latency", latency.QualifiedName);
        Assert.Same(parent, latency.Parent);
        var counter = new DimensionCounter(latency, 60000);
        counter.AddValue(1500, Unit.Millisecond);
        counter.AddValue(1.5, Unit.Second);
        counter.AddValue(7, Unit.Bit);
        Assert.Equal(1.0, counter.GetValue(Unit.Second), 9);
        Assert.Equal(1000.0, counter.GetValue(Unit.Millisecond), 9);
        latency.SetRange(5, 2);
        Assert.Equal(Interval.Between(2, double.MaxValue), latency.GetExponent((Orientation2)1));
    }

    // A child of Root leaves Root without a parent.
    [Fact]
    public void DimensionUnderRootKeepsRootParentless()
    {
        var child = new Dimension("Rooted", Unit.Second, 0, Dimension.Root);
        Assert.Same(Dimension.Root, child.Parent);
        Assert.Null(Dimension.Root.Parent);
    }

    [Fact]
    public void CompositeReportsReadyOnlyWhenNoChildWasAdded()
    {
        var root = new IndexComposite();
        var child = new IndexComposite();
        root.AddChild(child);
        root.AddChild(child);
        Assert.Equal(0, root.ReadCount());
        Assert.Equal(1, root.ReadCount());
        child.AddChild(new IndexComposite());
        Assert.Equal(0, root.ReadCount());
        Assert.Equal(1, root.ReadCount());
        root.RemoveChild(child);
        Assert.False(StateExtensions.IsStarted(child));
    }

    // Locking the children of a new composite, before any ReadCount, has nothing to lock.
    [Fact]
    public void CompositeLocksBeforeFirstReadCount()
    {
        var root = new IndexComposite();
        root.AcquireLock();
        root.ReleaseLock();
    }

    [Fact]
    public void LockRetryFileTargetAppendsLines()
    {
        var dir = System.IO.Directory.CreateTempSubdirectory();
        string file = System.IO.Path.Combine(dir.FullName, "log.txt");
        var target = new LockRetryFileTarget(FilePath.Parse(file), FormatOptions.CrLf);
        target.Post("  first  ", LogVerbosity.Info);
        target.Post("second", LogVerbosity.Error);
        Assert.Equal("first\r\nsecond\r\n", System.IO.File.ReadAllText(file));
        new LockRetryFileTarget(FilePath.Parse(file), (FormatOptions)0).Post("third", LogVerbosity.Info);
        Assert.EndsWith("second\r\nthird\n", System.IO.File.ReadAllText(file));
        dir.Delete(true);
    }

    [Fact]
    public void CoreModulesRegisterInDependencyOrder()
    {
        // InitializeModules and Start need the unlocked licence and its resources; only the order is checked.
        TinmanModule[] created = { DiagnosticsModule.Instance, TerrainCacheConfig.Instance, ResourcePackage.Instance };
        IReadOnlyList<TinmanModule> modules = TinmanModule.Modules;
        var order = new List<TinmanModule>();
        for (int i = 0; i < modules.Length; i++)
            order.Add(modules.GetAt(i));
        Assert.True(order.IndexOf(DiagnosticsModule.Instance) < order.IndexOf(ResourcePackage.Instance));
        Assert.True(order.IndexOf(TerrainCacheConfig.Instance) < order.IndexOf(ResourcePackage.Instance));
        Assert.Same(ResourcePackage.Instance, TinmanModule.Find(ResourcePackage.Instance.Id));
        Assert.InRange(TerrainCacheConfig.GetCacheSizeMb(), 128, 1024);
    }

    [Fact]
    public void ModuleResourcePathsLieUnderModuleName()
    {
        FilePath path = ResourcePackage.Instance.GetResourcePath("Resources/logo.pxb");
        Assert.Equal("res:/Tinman.Engine/Resources/logo.pxb", path.ToString());
        Assert.Equal(path, ResourcePackage.Instance.GetResourcePath(FilePath.Parse("/Resources/logo.pxb")));
    }

    [Fact]
    public void OperationMonitorPollsCopyToCompletion()
    {
        var dir = System.IO.Directory.CreateTempSubdirectory();
        string Local(string name) => System.IO.Path.Combine(dir.FullName, name);
        System.IO.File.WriteAllBytes(Local("a.bin"), new byte[5000]);
        OperationMonitor monitor = Operation.CreateCopy(FilePath.Parse(Local("a.bin")), FilePath.Parse(Local("b.bin")), false, false, false).ToSequence();
        Assert.True(System.Threading.SpinWait.SpinUntil(() => !monitor.Poll(), 10000));
        Assert.Null(monitor.Error);
        Assert.Equal(100, monitor.Percent);
        Assert.Equal(0.0, monitor.Remaining);
        Assert.Equal(5000, new System.IO.FileInfo(Local("b.bin")).Length);
        monitor.Dispose();
        dir.Delete(true);
    }

    [Fact]
    public void FactorySingletonReportsFailureOnceThenRefusesToRetry()
    {
        var failing = new FactorySingleton<object>(() => throw new InvalidOperationException("boom"));
        Assert.Contains("boom", Assert.ThrowsAny<TinmanException>(() => failing.GetInstance()).Message);
        Assert.Contains("cyclic", Assert.ThrowsAny<TinmanException>(() => failing.Preload()).Message);
        var working = new FactorySingleton<object>(() => new object());
        Assert.Same(working.GetInstance(), working.GetInstance());
    }

    [Fact]
    public void ColorBufferPoolHandsReturnedBufferBackReset()
    {
        ColorBuffer first = ColorBuffer.Create(24, 24);
        first.CachedFlags = RenderFlags2.Alpha;
        first.MarkDirty();
        ColorBuffer again = ColorBuffer.Create(24, 24);
        Assert.Same(first, again);
        Assert.Equal(RenderFlags2.None, again.CachedFlags);
        Assert.Equal(24, ((IBoundedLayout)again).Width);
        Assert.NotSame(again, ColorBuffer.Create(24, 24));
    }

    [Fact]
    public void ContextRunsItsDeferredJobsWhenUnregistered()
    {
        EnsureTaskPool();
        var seen = new List<int>();
        var jobs = (JobFactory<int>)JobFactory<int>.Create(x => seen.Add(x), "deferred", JobPriority.FireAndForget);
        var context = new IContext("first");
        var other = new IContext("second");
        jobs.Schedule(1, context);
        jobs.Schedule(2, other);
        jobs.Schedule(3, context);
        Assert.Empty(seen);
        Assert.True(context.TryUnregister());
        Assert.Equal(new[] { 1, 3 }, seen);
        Assert.False(context.TryUnregister());
        other.Dispose();
        Assert.Equal(new[] { 1, 3 }, seen);
    }

    [Fact]
    public void LongKeyLruCacheEvictsOldestAndReusesFreedSlotFirst()
    {
        var cache = new LongKeyLruCache(2, -1L);
        Assert.Equal(-1, cache.Fetch(1L << 40));
        Assert.Equal(-2, cache.Fetch(7));
        Assert.Equal(0, cache.Fetch(1L << 40));
        Assert.Equal(-2, cache.Fetch(9));
        Assert.Equal(-1, cache.IndexOf(7));
        cache.Remove(9);
        Assert.Equal(-2, cache.Fetch(11));
        Assert.Equal(0, cache.IndexOf(1L << 40));
    }

    [Fact]
    public void ResumedCopyContinuesAtTargetEndAndKeepsTimestamp()
    {
        var dir = System.IO.Directory.CreateTempSubdirectory();
        string Local(string name) => System.IO.Path.Combine(dir.FullName, name);
        System.IO.File.WriteAllBytes(Local("a.bin"), new byte[] { 1, 2, 3, 4, 5, 6 });
        var stamp = new DateTime(2001, 2, 3, 4, 5, 6, DateTimeKind.Utc);
        System.IO.File.SetLastWriteTimeUtc(Local("a.bin"), stamp);
        System.IO.File.WriteAllBytes(Local("b.bin"), new byte[] { 9, 9 });
        var progress = new ProgressCounter();
        Operation.CreateCopy(FilePath.Parse(Local("a.bin")), FilePath.Parse(Local("b.bin")), true, true, false).Execute(progress);
        Assert.Null(progress.TakeError());
        Assert.Equal(new byte[] { 9, 9, 3, 4, 5, 6 }, System.IO.File.ReadAllBytes(Local("b.bin")));
        Assert.Equal(stamp, System.IO.File.GetLastWriteTimeUtc(Local("b.bin")));
        Assert.Equal(progress.Counts.Second, progress.Counts.First);
        dir.Delete(true);
    }

    [Fact]
    public void ModelPathsNameTheOwnerFieldOfEachNode()
    {
        CoreTypeRegistry registry = CxModel.Registry(CxModel.Class("Demo", RenderFlags.Public, 0, "Foo", null,
            CxModel.Field(RenderFlags.None, "int", "count"),
            CxModel.Method(RenderFlags.Public, "int", "Get", new ParameterInfo[0], new ExpressionStatement(CxModel.Ref("count")))));
        var fields = new List<OwnerScope>();
        ObjectTreeUtil.Traverse<OwnerScope>(registry, false, fields.Add);
        var methods = new List<ClassSymbol3>();
        ObjectTreeUtil.Traverse<ClassSymbol3>(registry, false, methods.Add);
        Assert.StartsWith("CoreTypeRegistry/Entries[", ObjectTreeUtil.Describe(fields[0]));
        Assert.EndsWith("/Members[0]:OwnerScope", ObjectTreeUtil.Describe(fields[0]));
        Assert.EndsWith("/Members[1]:ClassSymbol3", ObjectTreeUtil.Describe(methods[0]));
    }

    // A rotation at the root while adding keeps the count.
    [Fact]
    public void OrderedTreeSetCountsAfterARootRotation()
    {
        var set = new OrderedTreeSet<int>((a, b) => a.CompareTo(b));
        set.Add(6);
        set.Add(3);
        set.Add(1);
        Assert.Equal(3, set.Count);
    }
}
