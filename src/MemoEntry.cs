/// <summary>
/// Tracks, per rule, the positions at which the rule is currently active. Update pushes a new
/// position and refuses a repeat of the current one; Take pops.
/// </summary>
internal sealed class MemoEntry {
    private int _priority;
    private int _recall;
    private readonly Deque<int> _layout;
    public int Take() {
        if (_layout.Length > 0) {
            _recall = _layout.Pop();
            return 0;
        } else {
            _recall = -1;
            var v = _priority; _priority = 0;
            return v;
        }
    }
    /// <summary>
    /// For example, Update(5) then Update(8) stacks 5 and sets _priority to 1, and a second
    /// Update(8) returns false. Take then returns 0 and restores 5; the next Take returns 1.
    /// </summary>
    public bool Update(int position) {
        if (_recall == position) return false; // Circular
        if (_recall >= 0) {
            _layout.Push(_recall);
            _priority = MathUtil.Max(_priority, _layout.Length);
        }
        _recall = position;
        return true;
    }

    internal MemoEntry() {
        _recall = -1;
        _layout = new Deque<int>(12);
    }
}
