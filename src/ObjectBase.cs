using System;
using System.IO;

/// <summary>
/// Base of the persisted model objects: an object keeps its links in numbered slots, knows the
/// slot that holds it, and writes and reads itself slot by slot.
/// </summary>
internal abstract class ObjectBase : ContextBase, IEquatable<ContextBase>, IPersistenceListener, IFactory
{
    /// <summary>
    /// The slot of the parent object that holds this one; null for a root.
    /// </summary>
    public Child Container { get; set; }

    public ContextBase Parent => Container?.Parent;

    public virtual bool IsPersistent => true;

    public virtual int SlotCount => 0;

    /// <summary>
    /// SlotCount where a type declares it; the generated model types only override GetChild, whose
    /// slots run until the first index that yields null.
    /// </summary>
    public virtual int ChildCount
    {
        get
        {
            if (SlotCount > 0)
                return SlotCount;
            int count = 0;
            while (GetChild(count) != null)
                count++;
            return count;
        }
    }

    /// <summary>
    /// The project file this object belongs to, found up the parent chain; null when detached.
    /// </summary>
    public ProjectFile ProjectFileOrNull
    {
        get
        {
            for (ContextBase node = this; node != null; node = node.Parent)
            {
                if (node is ProjectFile file)
                    return file;
            }
            return null;
        }
    }

    /// <summary>
    /// The workspace this object belongs to, found up the parent chain; null when detached.
    /// </summary>
    public Workspace OwnerWorkspace
    {
        get
        {
            for (ContextBase node = this; node != null; node = node.Parent)
            {
                if (node is Workspace workspace)
                    return workspace;
            }
            return null;
        }
    }

    public virtual Child GetSlot(int i)
    {
        return null;
    }

    public virtual Child GetChild(int index)
    {
        return GetSlot(index);
    }

    public virtual bool IsComplete()
    {
        return true;
    }

    public virtual void ResetState()
    {
    }

    public virtual void ResetCache()
    {
        ResetState();
    }

    /// <summary>
    /// Drops what this object and every object below it has cached.
    /// </summary>
    public virtual void Invalidate()
    {
        ResetCache();
        for (int i = 0; i < ChildCount; i++)
        {
            if (GetChild(i) is PersistableObject slot)
            {
                for (int k = 0; slot.GetChildAt(k) is ObjectBase child; k++)
                    child.Invalidate();
            }
        }
    }

    /// <summary>
    /// True when every slot holds a valid link.
    /// </summary>
    public virtual bool IsValid()
    {
        for (int i = 0; i < ChildCount; i++)
        {
            if (GetChild(i) is PersistableObject slot && !slot.IsValid())
                return false;
        }
        return true;
    }

    public virtual bool IsConsistent()
    {
        return true;
    }

    /// <summary>
    /// Brings this object and the objects below it into canonical form; returns the object that
    /// stands for it afterwards.
    /// </summary>
    public virtual ContextBase Normalize()
    {
        for (int i = 0; i < ChildCount; i++)
        {
            if (GetChild(i) is PersistableObject slot)
            {
                for (int k = 0; slot.GetChildAt(k) is ObjectBase child; k++)
                    child.Normalize();
            }
        }
        return this;
    }

    public virtual string ToSourceText()
    {
        return ToString();
    }

    public virtual void OnAfterLoad()
    {
        for (int i = 0; i < ChildCount; i++)
            (GetChild(i) as PersistableObject)?.OnAfterLoad();
    }

    /// <summary>
    /// Picks the slots that take part in a merge; null skips the slot.
    /// </summary>
    protected virtual Child ResolveChild(Child child, ref int changed)
    {
        return child;
    }

    /// <summary>
    /// Writes the type name, then each slot in order behind a presence flag; mode 1 writes the
    /// normal file, mode 2 an API file, which leaves out what FilterChild drops.
    /// </summary>
    public virtual void WriteTo(BinaryWriter writer, int mode)
    {
        writer.Write(GetType().FullName);
        for (int i = 0; i < ChildCount; i++)
        {
            int pass = mode;
            Child slot = FilterChild(GetChild(i), ref pass);
            writer.Write(slot != null);
            if (slot != null)
                ((PersistableObject)slot).WriteTo(writer, pass);
        }
    }

    /// <summary>
    /// Picks the slots that WriteTo writes in pass <paramref name="pass"/>; null leaves the slot
    /// out (pass 2 writes API files).
    /// </summary>
    protected virtual Child FilterChild(Child child, ref int pass)
    {
        return Rewrite(child, ref pass);
    }

    /// <summary>
    /// The child that stands for <paramref name="child"/> in pass <paramref name="mode"/>: the
    /// child itself, a replacement, or null to leave it out.
    /// </summary>
    protected virtual Child Rewrite(Child child, ref int mode)
    {
        return child;
    }

    /// <summary>
    /// Reads an object that WriteTo wrote: creates the named type and fills its slots in order.
    /// </summary>
    public static T0 ReadObject<T0>(BinaryReader reader, bool full) where T0 : class
    {
        string typeName = reader.ReadString();
        Type type = typeof(ObjectBase).Assembly.GetType(typeName);
        if (type == null || !typeof(T0).IsAssignableFrom(type))
            throw ContextErrors.FileFormatError("unknown node type " + typeName);
        var item = (ObjectBase)Activator.CreateInstance(type, true);
        for (int i = 0; i < item.ChildCount; i++)
        {
            if (reader.ReadBoolean())
                ((PersistableObject)item.GetChild(i)).ReadFrom(reader, full);
        }
        return (T0)(object)item;
    }

    /// <summary>
    /// Reads a whole model rooted at a <typeparamref name="T0"/> and lets it finish loading.
    /// </summary>
    public static T0 Deserialize<T0>(BinaryReader reader, bool full) where T0 : ObjectBase
    {
        T0 root = ReadObject<T0>(reader, full);
        root.OnAfterLoad();
        return root;
    }

    /// <summary>
    /// A model node has no configuration form of its own.
    /// </summary>
    public virtual ConfigValue ToConfig()
    {
        return ConfigValue.NullValue;
    }

    public bool Equals(ContextBase other)
    {
        return EqualsObject(other);
    }

    /// <summary>
    /// Model objects are equal only to themselves unless a type compares its values.
    /// </summary>
    protected virtual bool EqualsObject(ContextBase other)
    {
        return IsEqualTo(other);
    }

    protected virtual bool IsEqualTo(ContextBase other)
    {
        return ReferenceEquals(this, other);
    }
}
