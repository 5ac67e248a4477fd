/// <summary>
/// The operator of a constant arithmetic expression.
/// </summary>
internal enum ArithmeticOperator
{
    Add = 0,
    Subtract,
    Multiply,
    Divide,
    Power,
}
