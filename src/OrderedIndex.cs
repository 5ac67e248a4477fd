/*
 * Builds BlockMaps inside a BlockStorage whose keys are the stored values themselves, ordered by
 * CompareTo through KeyComparer. CreateNew writes -1 through the root pointer under the exclusive
 * lock to mark an empty index. OpenExisting reads the root offset back under a shared lock. Both
 * add the index to storage.Pages, so FlushAll and Compact include it.
 */
using System;

internal sealed class OrderedIndex<T0> : BlockMap<T0, T0> where T0 : IComparable<T0> {
    [Factory]
    public static OrderedIndex<T0> CreateNew(BlockStorage storage, IKeyComparer<T0> comparer, BlockPointer pointer) {
        storage.EnterExclusive();
        OrderedIndex<T0> index;
        try {
            pointer.WriteValue(storage, -1L);
            index = new OrderedIndex<T0>(storage, comparer, storage.PageBuffer, -1L, pointer);
            storage.Pages.Add(index);
        }
        finally {
            storage.ExitLock();
        }
        return index;
    }

    [Factory]
    public static OrderedIndex<T0> Create(bool createNew, BlockStorage storage, IKeyComparer<T0> comparer, BlockPointer pointer) {
        if (createNew) {
            return OrderedIndex<T0>.CreateNew(storage, comparer, pointer);
        }
        return OrderedIndex<T0>.OpenExisting(storage, comparer, pointer);
    }

    [Factory]
    public static OrderedIndex<T0> OpenExisting(BlockStorage storage, IKeyComparer<T0> comparer, BlockPointer pointer) {
        storage.EnterLock();
        OrderedIndex<T0> index;
        try {
            index = new OrderedIndex<T0>(storage, comparer, storage.PageBuffer, pointer.ReadValue(storage), pointer);
            storage.Pages.Add(index);
        }
        finally {
            storage.ExitLock();
        }
        return index;
    }

    // c'tor:
    private OrderedIndex(BlockStorage storage, IKeyComparer<T0> comparer, NodeArray buffer, long rootOffset, BlockPointer pointer) : base(storage, new KeyComparer<T0>(), comparer, buffer, rootOffset, pointer) {
    }
}

internal sealed class KeyComparer<T0> : IEntrySerializer<T0, T0> where T0 : System.IComparable<T0> {

    public int Compare(T0 left, T0 right) {
        return left.CompareTo(right);
    }

    public T0 GetKey(T0 value) {
        return value;
    }
    public KeyComparer() {
    }
}
