/// <summary>
/// How constant a field or member is: a plain variable, a static readonly constant, or a literal
/// (const) value.
/// </summary>
internal enum Constness
{
    Variable,
    Constant,
    Literal
}
