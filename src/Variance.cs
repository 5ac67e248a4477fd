/// <summary>
/// The variance of a generic parameter: <c>out</c> (covariant) or <c>in</c> (contravariant).
/// </summary>
internal enum Variance
{
    Invariant,
    Covariant,
    Contravariant,
    None = Invariant,
    Out = Covariant,
    In = Contravariant
}
