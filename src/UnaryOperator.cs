/// <summary>
/// The operator of a unary expression node (<see cref="PropertyAccessor"/>) of the code model.
/// </summary>
internal enum UnaryOperator
{
    Negate = 0,
    Plus,
    Not,
    Complement,
    PreIncrement,
    PreDecrement,
    PostIncrement,
    PostDecrement,
    BitwiseNot = Complement,
}
