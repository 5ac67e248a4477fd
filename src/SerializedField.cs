/*
 * Wraps the reflection data of each instance field, public or not, whose type is assignable to
 * Child. One array is cached per type, sorted by ordinal field name so callers walk fields in a
 * fixed order. GetValue reads such a field from an owner as a PersistableObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

internal sealed class SerializedField : IComparable<SerializedField>
{
    public readonly FieldInfo Field;
    private static readonly Dictionary<Type, SerializedField[]> fieldCache;

    [Factory]
    public static SerializedField[] GetFields(Type type)
    {
        SerializedField[] nodeFieldArray;
        if (fieldCache.TryGetValue(type, out nodeFieldArray))
        {
            return nodeFieldArray;
        }

        // With these flags, reflection returns private fields declared on the type itself but not
        // private fields of its base types.
        nodeFieldArray = type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                             .Where(field => typeof(Child).IsAssignableFrom(field.FieldType))
                             .Select(field => new SerializedField(field))
                             .ToArray();
        Array.Sort(nodeFieldArray);

        fieldCache[type] = nodeFieldArray;

        return nodeFieldArray;
    }

    public int CompareTo(SerializedField other)
    {
        // Ordinal comparison by name only; the comparison does not depend on the current culture.
        return string.CompareOrdinal(Field.Name, other.Field.Name);
    }

    public PersistableObject GetValue(object owner)
    {
        return (PersistableObject)Field.GetValue(owner);
    }

    static SerializedField()
    {
        fieldCache = new Dictionary<Type, SerializedField[]>(256);
    }

    private SerializedField(FieldInfo field)
    {
        Field = field;
    }
}
