internal static partial class AssertionUtil
{
    /// <summary>
    /// An assertion body may only throw: a throw statement, a condition whose branches are valid
    /// assertion statements, or a call into another assertion method.
    /// </summary>
    public static bool IsValidAssertionStatement(Statement2 statement)
    {
        if (statement is lv || IsAssertCall(statement))
            return true;
        ConditionNode condition = statement as ConditionNode;
        if (condition == null)
            return false;
        foreach (Statement2 branch in new[] { condition.Expression.Target, condition.Alternative.RawValue })
        {
            if (branch != null && !IsValidAssertionStatement(branch) && !(branch is ExceptionDocumentation block && IsValidAssertionBlock(block)))
                return false;
        }
        return true;
    }

    private static bool IsValidAssertionBlock(ExceptionDocumentation block)
    {
        foreach (Statement2 statement in block.Children)
        {
            if (!IsValidAssertionStatement(statement))
                return false;
        }
        return true;
    }
}
