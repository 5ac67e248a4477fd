internal sealed partial class Precondition
{
    /// <summary>
    /// Matches a precondition check, <c>if (condition) throw ...;</c> with no else branch; null for
    /// any other statement. The condition is not parsed into a constraint pattern.
    /// </summary>
    internal static Precondition Match(Statement2 statement)
    {
        ConditionNode check = statement as ConditionNode;
        if (check == null || check.Alternative.RawValue != null || check.Receiver.Target == null)
            return null;
        Statement2 body = check.Expression.Target;
        if (body is ExceptionDocumentation block && block.Children.Count == 1)
            body = block.Children[0];
        if (!(body is lv))
            return null;
        DeclarationBase owner = check.Owner;
        return new Precondition(check.Receiver.Target.ToSourceText(), new NoopStatement(), body.ToSourceText(), owner != null ? owner.Name.Target : null);
    }
}
