/*
 * Base for model nodes owned by an ObjectBase. It supplies virtual hooks for loading, copying,
 * binary reading and writing and child lookup, and each of these does nothing or reports no child
 * until a derived class overrides it. OwnerFieldName uses SerializedField's cached reflection data
 * to find which field of the owner holds this instance. A static table maps field types to
 * serializer objects, which GetSerializer hands out.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Base class for persistable model nodes, provides serialization hooks and child lookup.
/// </summary>
internal abstract partial class PersistableObject : Child, IEquatable<Child>, IPersistenceListener
{
    protected static readonly ContextBase[] EmptyChildren;

    /// <summary>
    /// Values are typed object because each serializer has a different generic type; GetSerializer
    /// casts back to Serializer&lt;T0&gt;.
    /// </summary>
    private static readonly Dictionary<Type, object> serializers;

    private readonly ObjectBase owner;

    public abstract bool IsDefault { get; }

    public abstract bool IsValid();

    public abstract bool Equals(Child other);

    public virtual bool IsUnset => false;

    public bool IsNotDefault => !IsDefault;

    /// <summary>
    /// Fields are scanned in ordinal name order, so if two fields hold this instance the first name
    /// wins; "?" is returned when there is no owner or no match.
    /// </summary>
    public string OwnerFieldName
    {
        get
        {
            if (owner != null)
            {
                foreach (SerializedField nodeField in SerializedField.GetFields(owner.GetType()))
                {
                    if (nodeField.GetValue(owner) == this)
                    {
                        return nodeField.Field.Name;
                    }
                }
            }

            return "?";
        }
    }

    public virtual int SortOrder => 0;

    public ContextBase Element => owner;

    [Hook]
    public virtual void OnAfterLoad()
    {
    }

    public virtual void CopyFrom(Child source, PersistenceContext context = null)
    {
    }

    [Hook]
    public virtual void ReadFrom(BinaryReader reader, bool decodeString)
    {
    }

    /// <summary>
    /// The navigation defaults describe a node with no children: null, false or -1.
    /// </summary>
    [Hook]
    public virtual ContextBase GetChildAt(int index)
    {
        return null;
    }

    [Hook]
    public virtual bool ContainsChild(ContextBase node)
    {
        return false;
    }

    [Hook]
    public virtual bool HasRef(ContextBase node)
    {
        return false;
    }

    [Hook]
    public virtual int IndexOfChild(ContextBase node)
    {
        return -1;
    }

    [Hook]
    public virtual bool IsRemovable(ContextBase node)
    {
        return false;
    }

    [Hook]
    public virtual ContextBase GetRelated(ContextBase node)
    {
        return null;
    }

    [Hook]
    public virtual ContextBase GetNext(ContextBase node)
    {
        return null;
    }

    [Hook]
    public virtual void RemoveChild(ContextBase node)
    {
    }

    [Hook]
    public virtual void ReplaceChild(ContextBase node, ContextBase replacement)
    {
    }

    [Hook]
    public virtual void WriteTo(BinaryWriter writer, int index)
    {
    }

    protected PersistableObject(ObjectBase owner)
    {
        this.owner = owner;
    }

    static PersistableObject()
    {
        EmptyChildren = new ContextBase[0];
        serializers = new Dictionary<Type, object>();
        serializers[typeof(bool)] = new BoolFieldSerializer();
        serializers[typeof(double)] = new DoubleFieldSerializer();
        serializers[typeof(float)] = new FloatFieldSerializer();
        serializers[typeof(Guid)] = new GuidSerializer();
        serializers[typeof(int)] = new IntFieldSerializer();
        serializers[typeof(long)] = new LongFieldSerializer();
        serializers[typeof(Context)] = new EnumSerializer();
        serializers[typeof(string)] = new StringSerializer();
        serializers[typeof(FilePath)] = new FilePathSerializer();
    }

    /// <summary>
    /// The lookup uses the exact type with no base-type fallback. GetSerializer&lt;int&gt;()
    /// returns the instance registered for int, and an unregistered type gives null. A registered
    /// entry of another serializer type makes the cast throw InvalidCastException.
    /// </summary>
    internal static Serializer<T0> GetSerializer<T0>()
    {
        Type fieldType = typeof(T0);
        object serializer;
        if (serializers.TryGetValue(fieldType, out serializer))
        {
            return (Serializer<T0>)serializer;
        }

        return null;
    }
}
