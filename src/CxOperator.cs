/// <summary>
/// The operators a CX type can overload; MethodName maps each to its "operator X" name.
/// </summary>
internal enum CxOperator
{
    None = 0,
    Plus,
    Minus,
    Negation,
    Invert,
    Multiply,
    Divide,
    Modulo,
    And,
    Or,
    XOr,
    ShiftLeft,
    ShiftRight,
    Equal,
    NotEqual,
    Less,
    Greater,
    LessOrEqual,
    GreaterOrEqual,
}
