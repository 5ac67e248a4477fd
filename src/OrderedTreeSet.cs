/// <summary>
/// Ordered set kept in a size-balanced binary tree whose nodes live in parallel arrays.
/// </summary>
internal sealed class OrderedTreeSet<T0> : SortedSetBase<T0>
{
    private int capacity;
    /// <summary>
    /// Node count of the subtree rooted at each slot; balancing compares these and Count reads the
    /// root's.
    /// </summary>
    private int[] sizes;
    /// <summary>
    /// Head of the free-slot list, chained through right; -1 when no slot is free.
    /// </summary>
    private int freeHead;
    private int[] left;
    private int[] right;
    /// <summary>
    /// Slot of the root, or -1 when the set is empty; child links use -1 the same way.
    /// </summary>
    private int root;
    private T0[] values;
    private T0[] copyTarget;

    public OrderedTreeSet(Comparison2<T0> comparison, int initialCapacity = 12) : base(comparison)
    {
        root = -1;
        freeHead = -1;
        EnsureCapacity(initialCapacity);
    }

    public override int Count
    {
        get { return SizeOf(root); }
    }

    public override T0 Min
    {
        get
        {
            // Follows left links to the smallest value; on an empty set the loop never runs and
            // default(T0) comes back.
            int last = -1;
            int node = root;
            while (node >= 0)
            {
                last = node;
                node = left[node];
            }
            return last != -1 ? values[last] : default(T0);
        }
    }

    public override T0 Max
    {
        get
        {
            int last = -1;
            int node = root;
            while (node >= 0)
            {
                last = node;
                node = right[node];
            }
            return last != -1 ? values[last] : default(T0);
        }
    }

    public override bool Add(T0 value)
    {
        if (root >= 0)
        {
            // A value equal to the root's is a duplicate: neither branch runs and false comes
            // back.
            int cmp = Compare(value, values[root]), top = root;
            if ((cmp < 0 && Insert(left[root], root, -1, true, false, value))
                || (cmp > 0 && Insert(right[root], root, -1, false, false, value)))
            {
                // The old root's size is raised only after a descendant slot was actually filled (a
                // duplicate changes no size); a rotation has left it one short, as in Insert.
                sizes[top] += 1;
                return true;
            }
            return false;
        }
        root = AllocateNode(value);
        return true;
    }

    public override void Clear()
    {
        root = -1;
        freeHead = -1;
        // Freeing from the highest slot down leaves slot 0 at the head, so later adds fill slots
        // in ascending order.
        for (int i = capacity - 1; i >= 0; i--)
        {
            FreeNode(i);
        }
    }

    public override bool Contains(T0 value)
    {
        int node = root;
        while (node >= 0)
        {
            int cmp = Compare(value, values[node]);
            if (cmp < 0)
            {
                node = left[node];
            }
            else if (cmp > 0)
            {
                node = right[node];
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    public override int CountRange(T0 low, T0 high)
    {
        return CountInRange(root, low, high);
    }

    public override System.Collections.Generic.IEnumerator<T0> GetEnumerator()
    {
        return new OrderedTreeEnumerator<T0>(root, left, right, values);
    }

    /// <summary>
    /// Same half-open range as CountRange, values v with low &lt;= v &lt; high, returned in
    /// ascending order.
    /// </summary>
    public override T0[] RangeToArray(T0 low, T0 high)
    {
        ArrayList<T0> list = new ArrayList<T0>(12);
        CollectRange(root, low, high, list);
        return list.ToArray();
    }

    public override bool Remove(T0 value)
    {
        return root >= 0 && RemoveNode(root, -1, false, value);
    }

    public override T0 PopMin()
    {
        // On an empty set Min is default(T0) and Remove finds no root, so default(T0) comes back
        // and nothing changes.
        T0 value = Min;
        Remove(value);
        return value;
    }

    public override T0 PopMax()
    {
        T0 value = Max;
        Remove(value);
        return value;
    }

    public override T0[] CopyTo(T0[] array, int index = 0)
    {
        // The target is parked in a field for the recursive copy and cleared afterwards; Count
        // items land from index onward in ascending order.
        copyTarget = array;
        CopyInOrder(root, index);
        T0[] result = copyTarget;
        copyTarget = null;
        return result;
    }

    private int SizeOf(int node)
    {
        return node < 0 ? 0 : sizes[node];
    }

    /// <summary>
    /// Counts values v with low &lt;= v &lt; high: a node counts only inside that range, and its
    /// left subtree is searched only when v &gt; low, its right only when v &lt; high. For values 1
    /// to 5 and range 2 to 4, only 2 and 3 count, giving 2.
    /// </summary>
    private int CountInRange(int node, T0 low, T0 high)
    {
        if (node == -1)
        {
            return 0;
        }
        int lowCmp = Compare(values[node], low);
        int highCmp = Compare(values[node], high);
        int count = lowCmp < 0 || highCmp >= 0 ? 0 : 1;
        if (lowCmp > 0)
        {
            count += CountInRange(left[node], low, high);
        }
        if (highCmp < 0)
        {
            count += CountInRange(right[node], low, high);
        }
        return count;
    }

    private void CollectRange(int node, T0 low, T0 high, IMutableList<T0> target)
    {
        // Recurses only into left subtrees and loops down the right spine, so values are added in
        // ascending order; once a node reaches high, nothing to its right can qualify.
        while (node != -1)
        {
            int lowCmp = Compare(values[node], low);
            int highCmp = Compare(values[node], high);
            if (lowCmp > 0)
            {
                CollectRange(left[node], low, high, target);
            }
            if (lowCmp >= 0 && highCmp < 0)
            {
                target.Add(values[node]);
            }
            if (highCmp >= 0)
            {
                break;
            }
            node = right[node];
        }
    }

    private void EnsureCapacity(long required)
    {
        // The request is raised to at least 12; if growth yields no more room than capacity,
        // nothing changes.
        int newCapacity = ArrayUtil.GrowCapacity(capacity, MathUtil.Max(12L, required), 3, 2);
        if (newCapacity <= capacity)
        {
            return;
        }
        values = ArrayUtil2<T0>.Resize(values, capacity, newCapacity);
        left = ArrayUtil2<int>.Resize(left, capacity, newCapacity);
        right = ArrayUtil2<int>.Resize(right, capacity, newCapacity);
        sizes = ArrayUtil2<int>.Resize(sizes, capacity, newCapacity);
        // New slots are freed from the highest index down, so the lowest new slot becomes the
        // free-list head.
        for (int i = newCapacity - 1; i >= capacity; i--)
        {
            FreeNode(i);
        }
        capacity = newCapacity;
    }

    private int AllocateNode(T0 value)
    {
        if (freeHead == -1)
        {
            EnsureCapacity(Count + 1);
        }
        int node = freeHead;
        freeHead = right[node];
        values[node] = value;
        left[node] = right[node] = -1;
        sizes[node] = 1;
        return node;
    }

    private void FreeNode(int node)
    {
        // Only the value and the free-list link are reset; left and sizes keep stale data until
        // AllocateNode reinitialises the slot.
        values[node] = default(T0);
        right[node] = freeHead;
        freeHead = node;
    }

    private void SetChild(int parent, bool isLeft, int child)
    {
        if (parent < 0)
        {
            root = child;
        }
        else if (isLeft)
        {
            left[parent] = child;
        }
        else
        {
            right[parent] = child;
        }
    }

    // A negative parent stands for the root slot.
    private bool Insert(int node, int parent, int grandparent, bool nodeIsLeft, bool parentIsLeft, T0 value)
    {
        // Each frame raises its node's size only after a new node was placed below it, then
        // rebalances its parent. That parent stays one short until its own frame adds one, and
        // rotations shift sizes by differences, so the deficit stays with it.
        if (node >= 0)
        {
            int cmp = Compare(value, values[node]);
            if ((cmp < 0 && Insert(left[node], node, parent, true, nodeIsLeft, value))
                || (cmp > 0 && Insert(right[node], node, parent, false, nodeIsLeft, value)))
            {
                sizes[node] += 1;
                BalanceChild(parent, grandparent, parentIsLeft);
                return true;
            }
            return false;
        }
        node = AllocateNode(value);
        // A new leaf that forms a zig-zag with a childless parent is straightened: G, right P,
        // left N becomes G, right N, right P, so one rotation at G can rebalance it. P drops to 0
        // and N reaches 2; P's frame then brings P to 1.
        if (nodeIsLeft)
        {
            left[parent] = node;
            if (grandparent >= 0 && !parentIsLeft && right[parent] < 0)
            {
                right[grandparent] = RotateRight(parent);
            }
        }
        else
        {
            right[parent] = node;
            if (grandparent >= 0 && parentIsLeft && left[parent] < 0)
            {
                left[grandparent] = RotateLeft(parent);
            }
        }
        return true;
    }

    private bool RemoveNode(int node, int parent, bool isLeft, T0 value)
    {
        // Each frame lowers its parent's size after a successful removal below, so a node's size
        // is already correct when that node is rebalanced.
        int cmp = Compare(value, values[node]);
        if (cmp < 0)
        {
            // A missing child on the search path means the value is absent; false comes back with
            // no size changed.
            if (left[node] < 0 || !RemoveNode(left[node], node, true, value))
            {
                return false;
            }
            if (parent >= 0)
            {
                sizes[parent] -= 1;
            }
            BalanceChild(node, parent, isLeft);
        }
        else if (cmp > 0)
        {
            if (right[node] < 0 || !RemoveNode(right[node], node, false, value))
            {
                return false;
            }
            if (parent >= 0)
            {
                sizes[parent] -= 1;
            }
            BalanceChild(node, parent, isLeft);
        }
        else
        {
            DeleteNode(node, parent, isLeft);
            if (parent >= 0)
            {
                sizes[parent]--;
            }
        }
        return true;
    }

    private void DeleteNode(int node, int parent, bool isLeft)
    {
        int leftChild = left[node];
        int rightChild = right[node];
        // A node with two children is rotated down under its larger child, which is pre-lowered by
        // one because the removed node will lie beneath it. With left size 1 and right size 3, the
        // right child rises to size 3 - 1 + 1 + 1 = 4, one less than the five-node subtree.
        if (leftChild >= 0 && rightChild >= 0)
        {
            int top;
            if (sizes[leftChild] < sizes[rightChild])
            {
                sizes[rightChild]--;
                top = RotateLeft(node);
                SetChild(parent, isLeft, top);
                DeleteNode(node, top, true);
            }
            else
            {
                sizes[leftChild]--;
                top = RotateRight(node);
                SetChild(parent, isLeft, top);
                DeleteNode(node, top, false);
            }
            BalanceChild(top, parent, isLeft);
            return;
        }
        // With at most one child, that child (or -1) takes the node's place and the slot returns
        // to the free list.
        SetChild(parent, isLeft, leftChild >= 0 ? leftChild : rightChild);
        FreeNode(node);
    }

    private void BalanceChild(int node, int parent, bool isLeft)
    {
        SetChild(parent, isLeft, Rebalance(node, parent >= 0 && isLeft, parent >= 0 && !isLeft));
    }

    /// <summary>
    /// afterLeft and afterRight are the side-size differences after a left or right rotation. A
    /// rotation happens only if it beats the other and improves on the current difference, or ties
    /// it when node is a child of a real parent on that side. An empty left with a right child
    /// having one right child gives current 2, afterLeft 0 and afterRight 3, so it rotates left.
    /// </summary>
    private int Rebalance(int node, bool rotateLeftOnTie, bool rotateRightOnTie)
    {
        int child;
        int leftLeft = 0, leftRight = 0, leftSize = 0;
        if ((child = left[node]) >= 0)
        {
            leftLeft = SizeOf(left[child]);
            leftRight = SizeOf(right[child]);
            leftSize = leftLeft + leftRight + 1;
        }
        int rightLeft = 0, rightRight = 0, rightSize = 0;
        if ((child = right[node]) >= 0)
        {
            rightLeft = SizeOf(left[child]);
            rightRight = SizeOf(right[child]);
            rightSize = rightLeft + rightRight + 1;
        }
        int current = MathUtil.Abs(leftSize - rightSize);
        int afterLeft = MathUtil.Abs(rightRight - 1 - leftSize - rightLeft);
        int afterRight = MathUtil.Abs(leftLeft - 1 - rightSize - leftRight);
        if (afterLeft < afterRight && (afterLeft < current || (rotateLeftOnTie && afterLeft == current)))
        {
            return RotateLeft(node);
        }
        if (afterRight < afterLeft && (afterRight < current || (rotateRightOnTie && afterRight == current)))
        {
            return RotateRight(node);
        }
        return node;
    }

    /// <summary>
    /// Node loses the pivot and the pivot's right subtree from its size, and the pivot gains node
    /// and node's left subtree; both adjust by differences, keeping any one-short count intact.
    /// </summary>
    private int RotateLeft(int node)
    {
        int pivot = right[node];
        sizes[node] -= SizeOf(right[pivot]) + 1;
        sizes[pivot] += SizeOf(left[node]) + 1;
        right[node] = left[pivot];
        left[pivot] = node;
        return pivot;
    }

    private int RotateRight(int node)
    {
        int pivot = left[node];
        sizes[node] -= SizeOf(left[pivot]) + 1;
        sizes[pivot] += SizeOf(right[node]) + 1;
        left[node] = right[pivot];
        right[pivot] = node;
        return pivot;
    }

    /// <summary>
    /// Writes the subtree in order from index and returns the next free position, which each call
    /// threads to the next.
    /// </summary>
    private int CopyInOrder(int node, int index)
    {
        if (node >= 0)
        {
            index = CopyInOrder(left[node], index);
            copyTarget[index++] = values[node];
            index = CopyInOrder(right[node], index);
        }
        return index;
    }
}
