/// <summary>
/// A drawn part of a model: a geometry, the range of its primitives, a material, view flags and a
/// layer. Range, Visibility, Type and Variant are the names some callers use for Batch, Flags,
/// Geometry and Layer.
/// </summary>
internal interface IMemberSymbol
{
    ITypeRef Geometry { get; }

    PrimitiveRange Batch { get; }

    ViewFlags Flags { get; }

    int Layer { get; }

    IStyleSheet Material { get; }

    PrimitiveRange Range => Batch;

    ViewFlags Visibility => Flags;

    ITypeRef Type => Geometry;

    int Variant => Layer;
}
