/// <summary>
/// Reads or writes a single cache page of a data source, capturing
/// any error that occurs.
/// </summary>
[SecondMarker]
[Flag]
internal struct CacheIoRequest {
    private readonly int _state;
    private readonly int _index;
    private readonly IBitWriter _source;
    private readonly int _param;
    private readonly long _subparam;

    /// <summary>
    /// In the shown callers, param is the source ID, subparam the page offset within that source,
    /// index the cache slot, and state the slot state passed to the cache's move callback.
    /// </summary>
    internal CacheIoRequest(IBitWriter container,
    int param, long subparam, int index, int state) {
        this._source = container;
        this._param = param;
        this._subparam = subparam;
        this._index = index;
        this._state = state;
    }

    private static void Load_Hand([Input] CacheIoRequest container) {
        container._source.LoadPage(
        container._index, container._param,
        container._subparam, container._state);
    }

    /// <summary>
    /// StorePage gets true only when the state is 0 or 2; states 1 and 3 pass false.
    /// </summary>
    private static void Huh_Hand([Input] CacheIoRequest container) {
        container._source.StorePage(container._index,
        container._param, container._subparam,
        container._state == 0 || container._state == 2);
    }

    internal ErrorInfo BeginRead()
    {
        // Load_Hand runs inside SafeInvoker on this struct, and the resulting ErrorInfo goes back
        // to the caller, which records it against the source.
        return SafeInvoker<CacheIoRequest>.InvokeSafely(
            "DataCache_Wrap.Read",
            new ReleaseAction<CacheIoRequest>(Load_Hand), this);
    }

    internal ErrorInfo BeginWrite()
    {
        // Same pattern as BeginRead, but runs the store handler under its own label.
        return SafeInvoker<CacheIoRequest>.InvokeSafely(
            "DataCache_Wrap.Write",
            new ReleaseAction<CacheIoRequest>(Huh_Hand), this);
    }
}
