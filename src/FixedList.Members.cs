internal sealed partial class FixedList<T0>
{
    /// <summary>Same as <see cref="GetItem"/>.</summary>
    public T0 Get(int index) => _dataArray[index];
}
