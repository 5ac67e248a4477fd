/// <summary>
/// A base for vector nodes with two children of possibly different types; it holds them in first
/// and second and handles their serialization, equality and constancy.
/// </summary>
internal abstract class BinaryVectorFunction<T1, T2> : VectorFunction where T1 : class, IValueMarker where T2 : class, IValueMarker
{
    protected T1 first;
    protected T2 second;

    public override bool IsConstant
    {
        // A null child counts as numeric, so a node whose children are all null or numeric is
        // constant.
        get { return (first == null || first.IsNumeric) && (second == null || second.IsNumeric); }
    }

    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        // No base fields are read here, and the two children are read in the same order Encode
        // writes them.
        first = (T1)reader.ReadObject();
        second = (T2)reader.ReadObject();
        return this;
    }

    public override bool Equals(IValueMarker other)
    {
        var that = (other as BinaryVectorFunction<T1, T2>);
        if (that == null)
            return false;
        if (!EqualityHelper<IValueMarker>.AreEqual(first, that.first))
            return false;
        if (!EqualityHelper<IValueMarker>.AreEqual(second, that.second))
            return false;
        return true;
    }

    public override void Encode(int version, BinaryStream2 writer)
    {
        writer.WriteObject((ISerializable)first);
        writer.WriteObject((ISerializable)second);
    }

    internal BinaryVectorFunction(ReadContext kind) : base(kind)
    {
    }

    internal BinaryVectorFunction(ReadContext kind, T1 first, T2 second) : base(kind)
    {
        this.first = first;
        this.second = second;
    }
}
