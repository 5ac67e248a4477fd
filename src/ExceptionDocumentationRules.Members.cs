internal sealed partial class ExceptionDocumentationRules
{
    private sealed partial class ExceptionState
    {
        /// <summary>
        /// Records the exceptions a reportable symbol throws, leaving out the exempt ones.
        /// </summary>
        internal void VisitException(Symbol a)
        {
            if (!IsReportable(a))
                return;
            foreach (DeclarationBase exception in a.References)
            {
                if (IsExceptionExempt(exception))
                    continue;
                IMutableList<DeclarationBase> thrown = ThrownExceptionMap.GetValueOrDefault(a, null);
                if (thrown == null)
                    ThrownExceptionMap.SetValue(a, thrown = new KeyBuffer<DeclarationBase>(4));
                thrown.Add(exception);
            }
        }

        /// <summary>
        /// An exception tag in a symbol's documentation removes that exception from its thrown set.
        /// </summary>
        internal void VisitException(MemberSourceNode a)
        {
            Symbol symbol = a.Parent is FilterGroupNode group ? group.Parent as Symbol : null;
            DeclarationBase exception = a.Members.OptionalItem;
            if (symbol == null || exception == null)
                return;
            ThrownExceptionMap.GetValueOrDefault(symbol, null)?.Remove(exception);
        }
    }
}
