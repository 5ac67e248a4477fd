/// <summary>
/// This is the base for single-child vector nodes. Decode and Encode carry only the child and no base
/// fields, so the two must stay symmetric.
/// </summary>
internal abstract class UnaryVectorFunction<T> : VectorFunction where T : class, IValueMarker
{
    protected T child;

    public override bool IsConstant
    {
        // A missing child counts as constant.
        get { return child == null || child.IsNumeric; }
    }

    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        child = (T)reader.ReadObject();
        return this;
    }

    public override bool Equals(IValueMarker other)
    {
        var that = (other as UnaryVectorFunction<T>);
        if (that == null)
            return false;
        if (!EqualityHelper<IValueMarker>.AreEqual(child, that.child))
            return false;
        return true;
    }

    public override void Encode(int version, BinaryStream2 writer)
    {
        writer.WriteObject((ISerializable)child);
    }

    internal UnaryVectorFunction(ReadContext kind) : base(kind)
    {
    }

    internal UnaryVectorFunction(ReadContext kind, T child) : base(kind)
    {
        this.child = child;
    }
}
