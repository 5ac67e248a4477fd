/// <summary>A geometry held in memory that covers a part of its index and vertex data.</summary>
internal interface IQualifiedTypeRef : ITypeRef
{
    PrimitiveRange Offset { get; }

    PrimitiveRange Count { get; }
}
