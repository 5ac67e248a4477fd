internal abstract partial class IndexedElementBase<T0>
{
    int ICountable.Count
    {
        get { return this.Count; }
    }
}
