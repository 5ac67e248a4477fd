using System.IO;

/// <summary>
/// Reads and writes one field value of a persisted model node; PersistableObject keeps one per
/// field type.
/// </summary>
internal abstract class Serializer<T>
{
    public abstract T Read(BinaryReader reader);

    public abstract void Write(T value, BinaryWriter writer);
}
