/// <summary>
/// The category of a callable node: the operator precedence class of an operation, from Primary
/// (binds tightest) to Assignment, or how an accessor reaches its property.
/// </summary>
internal enum LiteralKind
{
    None = 0,
    Primary,
    Unary,
    Multiplicative,
    Additive,
    Shift,
    Relational,
    Equality,
    BitwiseAnd,
    BitwiseXor,
    BitwiseOr,
    LogicalAnd,
    LogicalOr,
    Conditional,
    Assignment,
    Read,
    Write,
    Forwarded,
}
