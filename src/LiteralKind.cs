/// <summary>
/// The category of a callable node: the operator precedence class of an operation, from Primary
/// (binds tightest) to Assignment.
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
    // Names other nodes give these classes: a prefix unary operation, a postfix one, an 'is' test.
    Read = Unary,
    Write = Primary,
    Forwarded = Relational,
}
