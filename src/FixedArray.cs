/// <summary>
/// Fixed-length array of planes, used as the clip cursor for ThresholdRefiner.
/// </summary>
internal partial class FixedArray : ICursor {
    private readonly int length;
    private readonly Plane[] items;
    public int Length {
        get {
            return this.length;
        }
    }
    public FixedArray(int a) {
        this.length = a;
        this.items = new Plane[a];
    }
    public Plane Seek(int i) {
        return this.items[i];
    }
    public void SetItem(int i, Plane fb) {
        this.items[i] = fb;
    }
}
