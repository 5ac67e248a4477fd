/// <summary>
/// The operator of a binary operation node of the persisted code model.
/// </summary>
internal enum BinaryOperator
{
    Add = 0,
    Subtract,
    Multiply,
    Divide,
    Modulo,
    ShiftLeft,
    ShiftRight,
    LessThan,
    LessThanOrEqual,
    GreaterThan,
    GreaterThanOrEqual,
    Equal,
    NotEqual,
    BitwiseAnd,
    BitwiseXor,
    BitwiseOr,
    LogicalAnd,
    LogicalOr,
    ExclusiveOr = BitwiseXor,
    LeftShift = ShiftLeft,
    RightShift = ShiftRight,
}
