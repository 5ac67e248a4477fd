using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A slot of a model object that holds an ordered list of nodes. Child lists own their items (an
/// added item leaves its old parent); reference lists point at items and adopt only items that
/// have no parent yet.
/// </summary>
internal abstract class ItemList<T> : PersistableObject, IEnumerable<T> where T : class, ContextBase
{
    private readonly List<T> items = new List<T>();

    protected ItemList(ObjectBase owner) : base(owner)
    {
    }

    public int Count => items.Count;

    public bool IsEmpty => items.Count == 0;

    /// <summary>
    /// True when the list holds at least one item.
    /// </summary>
    public bool HasItems => items.Count > 0;

    public bool HasValue => items.Count > 0;

    public bool IsSet => items.Count > 0;

    public override bool IsDefault => items.Count == 0;

    public T this[int index]
    {
        get { return items[index]; }
        set
        {
            Release(items[index]);
            items[index] = value;
            Adopt(value);
        }
    }

    /// <summary>
    /// True for lists that own their items; false for lists of references.
    /// </summary>
    protected virtual bool Owns => true;

    public override bool IsValid()
    {
        return true;
    }

    public virtual void Add(T item)
    {
        Adopt(item);
        items.Add(item);
    }

    /// <summary>
    /// Removes every item that matches; returns how many were removed.
    /// </summary>
    public int RemoveAll(Predicate<T> match)
    {
        int removed = 0;
        for (int i = items.Count - 1; i >= 0; i--)
        {
            if (match(items[i]))
            {
                RemoveAt(i);
                removed++;
            }
        }

        return removed;
    }

    public void AddRange(IEnumerable<T> range)
    {
        foreach (T item in range)
            Add(item);
    }

    public void Insert(int index, T item)
    {
        Adopt(item);
        items.Insert(index, item);
    }

    public bool Remove(T item)
    {
        int index = IndexOf(item);
        if (index < 0)
            return false;
        RemoveAt(index);
        return true;
    }

    public void RemoveAt(int index)
    {
        T item = items[index];
        items.RemoveAt(index);
        Release(item);
    }

    public void Clear()
    {
        foreach (T item in items)
            Release(item);
        items.Clear();
    }

    public bool Contains(T item)
    {
        return IndexOf(item) >= 0;
    }

    /// <summary>
    /// The position of this very item (not of an equal one); -1 when the list does not hold it.
    /// </summary>
    public int IndexOf(T item)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (ReferenceEquals(items[i], item))
                return i;
        }

        return -1;
    }

    public T[] ToArray()
    {
        return items.ToArray();
    }

    /// <summary>
    /// The <paramref name="count"/> items from <paramref name="start"/> on, in list order.
    /// </summary>
    public IEnumerable<T> Slice(int start, int count)
    {
        return items.GetRange(start, count);
    }

    public IEnumerator<T> GetEnumerator()
    {
        return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return items.GetEnumerator();
    }

    /// <summary>
    /// Makes this list the container of <paramref name="item"/>: an owning list takes it away from
    /// its old parent first; a reference list adopts only an item without a parent.
    /// </summary>
    private void Adopt(T item)
    {
        var node = item as ObjectBase;
        if (node == null)
            return;
        if (Owns)
        {
            if (node.Container == this)
                return;
            ObjectTreeUtil.DetachFromParent(node);
        }
        else if (node.Container != null)
        {
            return;
        }

        node.Container = this;
    }

    private void Release(T item)
    {
        var node = item as ObjectBase;
        if (node != null && node.Container == this)
            node.Container = null;
    }

    public override ContextBase GetChildAt(int index)
    {
        return index >= 0 && index < items.Count ? items[index] : null;
    }

    public override bool ContainsChild(ContextBase node)
    {
        return node is T item && IndexOf(item) >= 0;
    }

    public override int IndexOfChild(ContextBase node)
    {
        return node is T item ? IndexOf(item) : -1;
    }

    public override bool HasRef(ContextBase node)
    {
        return !Owns && ContainsChild(node);
    }

    public override bool IsRemovable(ContextBase node)
    {
        return !Owns && ContainsChild(node);
    }

    public override ContextBase GetNext(ContextBase node)
    {
        int index = IndexOfChild(node);
        return index >= 0 ? GetChildAt(index + 1) : null;
    }

    public override void RemoveChild(ContextBase node)
    {
        if (node is T item)
            Remove(item);
    }

    public override void ReplaceChild(ContextBase node, ContextBase replacement)
    {
        int index = IndexOfChild(node);
        if (index >= 0)
            this[index] = (T)replacement;
    }

    public override void OnAfterLoad()
    {
        foreach (T item in items)
        {
            if (item is ObjectBase node && node.Container == this)
                node.OnAfterLoad();
        }
    }

    /// <summary>
    /// An owning list copies the source's items (a context callback may veto an item); a
    /// reference list points at the same items.
    /// </summary>
    public override void CopyFrom(Child source, PersistenceContext context = null)
    {
        Clear();
        foreach (T item in (ItemList<T>)source)
        {
            if (!Owns)
                Add(item);
            else if (context == null || context(item, Element, source))
                Add((T)ObjectTreeUtil.Clone(item, context));
        }
    }

    public override bool Equals(Child other)
    {
        var list = other as ItemList<T>;
        if (list == null || list.Count != Count)
            return false;
        for (int i = 0; i < items.Count; i++)
        {
            if (!EqualityHelper<ContextBase>.AreEqual(items[i], list.items[i]))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Format is the item count followed by each item as ObjectBase.WriteTo writes it.
    /// </summary>
    public override void ReadFrom(BinaryReader reader, bool full)
    {
        Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
            Add(ObjectBase.ReadObject<T>(reader, full));
    }

    /// <summary>
    /// Mode 2 (API files) leaves out the items that are not persistent.
    /// </summary>
    public override void WriteTo(BinaryWriter writer, int mode)
    {
        var written = new List<ObjectBase>(items.Count);
        foreach (T item in items)
        {
            var node = (ObjectBase)(object)item;
            if (mode != 2 || node.IsPersistent)
                written.Add(node);
        }

        writer.Write(written.Count);
        foreach (ObjectBase node in written)
            node.WriteTo(writer, mode);
    }

    public override string ToString()
    {
        return "[" + string.Join(", ", items) + "]";
    }

    /// <summary>
    /// An owned list that may be empty.
    /// </summary>
    public sealed class ChildListSlot : ItemList<T>
    {
        public ChildListSlot(ObjectBase owner) : base(owner)
        {
        }
    }

    /// <summary>
    /// An owned list that must hold at least one item.
    /// </summary>
    public sealed class ChildSlot : ItemList<T>
    {
        public ChildSlot(ObjectBase owner) : base(owner)
        {
        }

        public override bool IsValid()
        {
            return Count > 0;
        }
    }

    /// <summary>
    /// An owned list without duplicates: adding an item equal to one already held does nothing.
    /// </summary>
    public sealed class ChildListSet : ItemList<T>
    {
        public ChildListSet(ObjectBase owner) : base(owner)
        {
        }

        public override void Add(T item)
        {
            foreach (T each in this)
            {
                if (EqualityHelper<ContextBase>.AreEqual(each, item))
                    return;
            }

            base.Add(item);
        }
    }

    /// <summary>
    /// A list of references that may be empty.
    /// </summary>
    public sealed class ReferenceListSlot : ItemList<T>
    {
        public ReferenceListSlot(ObjectBase owner) : base(owner)
        {
        }

        protected override bool Owns => false;
    }

    /// <summary>
    /// A list of references that must hold at least one item.
    /// </summary>
    public sealed class ReferenceSlot : ItemList<T>
    {
        public ReferenceSlot(ObjectBase owner) : base(owner)
        {
        }

        protected override bool Owns => false;

        public override bool IsValid()
        {
            return Count > 0;
        }
    }
}
