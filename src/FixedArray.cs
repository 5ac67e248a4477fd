internal partial class FixedArray : ICursor {
    private readonly int length;
    private readonly Plane[] items;
    public int Length {
        get {
            return this.length;
        }
    }
    /// <summary>
    /// The size is fixed here; Seek and SetItem index items directly, so an index outside 0 to size
    /// - 1 throws IndexOutOfRangeException.
    /// </summary>
    public FixedArray(int size) {
        this.length = size;
        this.items = new Plane[size];
    }
    public Plane Seek(int i) {
        return this.items[i];
    }
    public void SetItem(int i, Plane item) {
        this.items[i] = item;
    }
}
