/*
 * Provides reference-counted disposal. DisposableBase tracks a state that runs from Created or
 * Active through Disposing to Disposed, and an acquire count raised by Acquire or TryAcquire.
 * Dispose first pays back outstanding acquires, and only a call that finds the count at zero
 * releases the object, running ReleaseResources through SafeInvoker so an exception comes back as
 * an ErrorInfo that is logged once the module has started. Overrides of ReleaseResources must end
 * with the base call, which marks the object Disposed. The static helpers dispose single objects,
 * arrays, lists and dictionary values, and DisposableCollection disposes what it has collected
 * when it is disposed itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

[ApiId("334DE90A-6231-47A9-B481-AABADD3F24DA")]
internal abstract class DisposableBase : Disposable, IDisposableResource, IDisposable {
    /// <summary>
    /// Counts extra references handed out by Acquire or TryAcquire. The creator's own reference is
    /// not counted, so n acquires need n + 1 Dispose calls before release.
    /// </summary>
    private int acquireCount;
    /// <summary>
    /// Lets Dispose skip the lock for objects that were never acquired.
    /// </summary>
    private bool acquired;
    [Skip]
    private DisposeState state;
    /// <summary>
    /// False while any acquired reference is outstanding, even if the state is Active.
    /// </summary>
    [Browsable(false)]
    public bool IsActive {
        get {
            ThreadLock.Enter();
            try {
                return acquireCount == 0 && state == DisposeState.Active;
            } finally {
                ThreadLock.Exit();
            }
        }
    }
    [Browsable(false)]
    public DisposeState State {
        get {
            return state;
        }
    }
    /// <summary>
    /// Returns null instead of throwing, as Acquire does, once disposal has begun; otherwise the
    /// result is this same object.
    /// </summary>
    public Disposable TryAcquire() {
        ThreadLock.Enter();
        try {
            if (state >= DisposeState.Disposing){
                return null;
            }
            acquireCount ++;
            acquired = true;
        } finally {
            ThreadLock.Exit();
        }
        return this;
    }
    public Disposable Acquire() {
        ThreadLock.Enter();
        try {
            if (state >= DisposeState.Disposing){
                throw TinmanException.Create("Disposable.AcquireThrow", "Object is no longer valid.", null);
            }
            acquireCount ++;
            acquired = true;
        } finally {
            ThreadLock.Exit();
        }
        return this;
    }
    public void Dispose() {
        if (acquired) {
            ThreadLock.Enter();
            try {
                if (acquireCount > 0) {
                    acquireCount --;
                    return;
                }
            } finally {
                ThreadLock.Exit();
            }
        }
        // Calls made after release has begun return here, so a second Dispose, including one from
        // the finalizer, does nothing.
        if (state >= DisposeState.Disposing){
            return;
        }
        state = DisposeState.Disposing;
        var started = TinmanModule.IsStarted;
        ErrorInfo error;
        bool released;
        ReleaseAction<DisposableBase> action;
        // Before the module has started, a new delegate is used, and the method returns before any
        // logging.
        if (started) {
            action = releaseAction;
        } else {
            action = new ReleaseAction<DisposableBase>(InvokeRelease);
        }
        error = SafeInvoker<DisposableBase>.InvokeSafely("Disposable.Dispose", action, this);
        GC.SuppressFinalize(this);
        // The base ReleaseResources is what sets Disposed, so a state still at Disposing here
        // means an override skipped the base call. That case is logged as a warning, and the
        // object is marked Disposed either way.
        released = state == DisposeState.Disposed;
        state = DisposeState.Disposed;
        if (!started) {
            return;
        }
        if (error != null) {
            if (Logger.IsEnabled(TypeTag)) {
                Logger.Exception(TypeTag, error);
                return;
            }
        } else if (!released && Logger.IsEnabled(TypeTag)) {
            Logger.Warning(TypeTag, TextBuilder.CreateParser("Object has not called base.DisposeResources(): #").Append(this));
        }
    }
    /// <summary>
    /// Passing created as true starts the object in Created, from which TryReactivate can later
    /// make it Active; false starts it Active.
    /// </summary>
    protected DisposableBase(bool created = false) {
        state = created ? DisposeState.Created : DisposeState.Active;
    }
    [ReleaseHook]
    protected virtual void ReleaseResources() {
        state = DisposeState.Disposed;
    }
    protected bool TryReactivate() {
        if (!IsCreated()) {
            return false;
        }
        state = DisposeState.Active;
        return true;
    }
    protected bool IsCreated() {
        return state == DisposeState.Created;
    }
    private static void InvokeRelease(DisposableBase disposable) {
        disposable.ReleaseResources();
    }
    /// <summary>
    /// Runs Dispose for objects that are collected before reaching Disposed.
    /// </summary>
    ~DisposableBase() {
        if (state < DisposeState.Disposed){
            Dispose();
        }
    }
    [Singleton]
    private static readonly ReleaseAction<DisposableBase> releaseAction = new ReleaseAction<DisposableBase>(InvokeRelease);
    public static readonly LogChannel TypeTag = LogFactory.Register("Tinman.Core.System.Disposable");
    [DebugOnly]
    [Allocated]
    public static bool LeakTrackingEnabled = true;
    private static readonly IDictionary<string, int> leakCounts = new SortedDictionary<string, int>();
}
internal static class DisposableHelper<T0> where T0 : class, Disposable {
    [Configure]
    public static T0 TryCast(object value) {
        Disposable disposable;
        if ((disposable = value as Disposable) == null){
            return default(T0);
        }
        if (disposable is T0){
            return (T0) disposable.TryAcquire();
        }
        return default(T0);
    }
    [Configure]
    public static T0 Coerce([Borrowed] Disposable value) {
        var disposable = value as T0;
        if (disposable != null){
            return disposable;
        }
        if (value != null){
            value.Dispose();
        }
        return default(T0);
    }
    [ArrayCleanup]
    public static void DisposeOne([Borrowed] T0 disposable) {
        if (disposable != null){
            disposable.Dispose();
        }
    }
    [ArrayCleanup]
    public static void DisposeArray([Borrowed] T0[] disposableArray) {
        if (disposableArray == null){
            return;
        }
        for (var index = 0; index < disposableArray.Length; index ++) {
            T0 disposable;
            if ((disposable = disposableArray[index]) != null) {
                disposable.Dispose();
                disposableArray[index] = default(T0);
            }
        }
    }
    [ArrayCleanup]
    public static void DisposeList([Borrowed] IIndexedList<T0> list) {
        if (list == null){
            return;
        }
        for (var index = 0; index < list.Length; index ++) {
            var item = list.GetAt(index);
            if (item != null) {
                item.Dispose();
                list.ReplaceAt(index, default(T0));
            }
        }
    }
    [ArrayCleanup]
    public static void DisposeAll([Borrowed] IEnumerable<T0> source) {
        if (source == null){
            return;
        }
        DisposeList(ArrayUtil2<T0>.ToIndexedList(source));
    }
    public static T0 RegisterDomainUnload([Borrowed] T0 value) {
        // The handler keeps value reachable until the app domain unloads, when it is disposed; the
        // same value is returned so the call can be chained.
        if (value != null){
            AppDomain.CurrentDomain.DomainUnload += (sender, eventArgs) => value.Dispose();
        }
        return value;
    }
    /// <summary>
    /// True for null, or for any state ordered after Active, meaning disposal has at least begun.
    /// </summary>
    public static bool IsReleasable(T0 value) {
        return value == null || value.State > DisposeState.Active;
    }
}
internal static class DictionaryDisposer<T0, T1> where T1 : class, Disposable {
    [ArrayCleanup]
    public static void DisposeValues([Borrowed] IPairCollection<T0, T1> pairs) {
        if (pairs == null){
            return;
        }
        DisposableHelper<T1>.DisposeAll(pairs.SecondValues);
    }
}
[ApiId("E2C023D3-9574-427D-AC4A-E096057B9375")]
internal sealed class DisposableCollection : DisposableBase {
    [Borrowed]
    private IIndexedList<Disposable> disposableSet;
    private List<IDisposable> disposableList;
    public void Add([Borrowed] Disposable disposable) {
        if (disposableSet == null){
            disposableSet = new ArrayList<Disposable>(new Equality<Disposable>(Comparers<Disposable>.IdentityHashCode), 12);
        }
        if (disposableSet.Remove(disposable)) {
            disposable.Dispose();
        }
        disposableSet.Add(disposable);
    }
    /// <summary>
    /// Disposes every collected item, then calls the base, which marks this collection Disposed.
    /// </summary>
    protected override void ReleaseResources() {
        if (disposableSet != null) {
            DisposableHelper<Disposable>.DisposeList(disposableSet);
            disposableSet = null;
        }
        if (disposableList != null) {
            disposableList.ForEach(value => {
                if (value != null){
                    value.Dispose();
                }
            });
            disposableList = null;
        }
        base.ReleaseResources();
    }
    public DisposableCollection() : base(false) {
    }
}
