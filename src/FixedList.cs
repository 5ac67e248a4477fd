internal sealed partial class FixedList<T0> : GraphicsObject2 where T0 : GraphicsObject2, new()
{
    /// <summary>
    /// Length is fixed at construction, and every slot holds an instance made by
    /// DefaultConstructorInvoker.
    /// </summary>
    readonly T0[] _dataArray;

    public int Count => _dataArray.Length;

    public FixedList(int count) : base("Array")
    {
        _dataArray = new T0[count];
        for (var index = 0; index < _dataArray.Length; index += 1)
            _dataArray[index] = DefaultConstructorInvoker<T0>.CreateDefault();
    }

    public T0 GetItem(int index) => _dataArray[index];

    /// <summary>
    /// Folds each element's FlagOrDefault into the base flags, giving element i the bit 1L &lt;&lt;
    /// i, so element 2 contributes through bit value 4.
    /// </summary>
    public override long GetFlags()
    {
        var flags = base.GetFlags();

        for (var index = 0; index < _dataArray.Length; index += 1)
            flags |= _dataArray[index].FlagOrDefault(1L << index);

        return flags;
    }

    public override void SetAllFlags(bool value)
    {
        base.SetAllFlags(value);

        foreach (var element in _dataArray)
            element.SetAllFlags(value);
    }

    /// <summary>
    /// Releases every element in index order.
    /// </summary>
    public override void Release()
    {
        for (var index = 0; index < Count; index += 1)
            GetItem(index).Release();
    }
}
