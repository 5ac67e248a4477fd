/// <summary>Primitive type of the translator's code model (several spellings name one kind).</summary>
internal enum PrimitiveKind
{
    None,
    Void,
    Bool,
    Char,
    Int8,
    Int16,
    Int32,
    Int64,
    Float32,
    Float64,
    Nil = Void,
    Boolean = Bool,
    SByte = Int8,
    Short = Int16,
    Int = Int32,
    Long = Int64,
    Float = Float32,
    Single = Float32,
    Real32 = Float32,
    Double = Float64,
    Real64 = Float64
}
