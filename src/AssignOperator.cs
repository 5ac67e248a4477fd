/// <summary>The assignment of a PSI assignment node: plain (the default) or compound with an operator.</summary>
internal enum AssignOperator
{
    Assign,
    Add,
    Subtract,
    Multiply,
    Divide,
    Modulo,
    And,
    Or,
    ExclusiveOr,
    LeftShift,
    RightShift
}
