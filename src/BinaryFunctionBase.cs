internal abstract partial class BinaryFunctionBase<TFirst, TSecond> : ScalarNodeBase where TFirst : class, IValueMarker where TSecond : class, IValueMarker
{
    protected TFirst First;
    protected TSecond Second;

    /// <summary>
    /// Constant when each operand is either absent or numeric, so a node whose operands are both
    /// null also reports itself as constant.
    /// </summary>
    public override bool IsConstant => (First == null || First.IsNumeric) && (Second == null || Second.IsNumeric);

    /// <summary>
    /// Reads First and then Second, the same order Encode writes them; a stored object of another
    /// type makes the cast throw. Returns this so the caller can use the decoded node directly.
    /// </summary>
    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        First = (TFirst)reader.ReadObject();
        Second = (TSecond)reader.ReadObject();
        return this;
    }

    public override bool Equals(IValueMarker other)
    {
        // This check alone accepts any subclass with the same type arguments; after it, the
        // operands are compared pairwise through EqualityHelper.
        if (!(other is BinaryFunctionBase<TFirst, TSecond> node)) return false;
        if (!EqualityHelper<IValueMarker>.AreEqual(First, node.First)) return false;
        if (!EqualityHelper<IValueMarker>.AreEqual(Second, node.Second)) return false;
        return true;
    }

    public override void Encode(int version, BinaryStream2 writer)
    {
        writer.WriteObject((ISerializable)First);
        writer.WriteObject((ISerializable)Second);
    }

    internal BinaryFunctionBase(ReadContext format) : base(format)
    {
    }

    internal BinaryFunctionBase(ReadContext format, TFirst first, TSecond second) : base(format)
    {
        First = first;
        Second = second;
    }
}
