/// <summary>
/// Walks a tree held in index arrays in ascending order without recursion, with -1 marking a
/// missing child. The stack holds ancestors whose left subtree is still being visited, and next is
/// the node to yield on the following MoveNext. Each step yields next, then either descends to the
/// leftmost node of its right subtree, pushing ancestors on the way, or pops the next waiting
/// ancestor.
/// </summary>
internal sealed class OrderedTreeEnumerator<T0> : EnumeratorBase<T0>
{
    private int current;
    private int[] left;
    private int next;
    private int[] right;
    private IDeque<int> pending;
    private T0[] values;

    internal OrderedTreeEnumerator(int root, int[] left, int[] right, T0[] values)
    {
        this.left = left;
        this.right = right;
        this.values = values;
        pending = new Deque<int>(12);
        // The -1 pushed first is what Pop returns after the last node, and it ends the walk.
        pending.Push(-1);
        current = -1;
        if ((next = root) >= 0)
        {
            int child;
            while ((child = left[next]) >= 0)
            {
                pending.Push(next);
                next = child;
            }
        }
    }

    public override T0 Current
    {
        get { return values[current]; }
    }

    protected override void Release()
    {
        left = null;
        right = null;
        pending = null;
        values = null;
    }

    protected override bool MoveNext()
    {
        if (next < 0)
        {
            return false;
        }
        current = next;
        int child;
        if ((child = right[next]) >= 0)
        {
            next = child;
            while ((child = left[next]) >= 0)
            {
                pending.Push(next);
                next = child;
            }
        }
        else
        {
            next = pending.Pop();
        }
        return true;
    }
}
