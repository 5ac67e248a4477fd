internal sealed partial class ExceptionDocumentationRules
{
    private sealed partial class ExceptionState
    {
        /// <summary>
        /// Records the exceptions a reportable symbol throws, leaving out the exempt ones.
        /// </summary>
        internal void VisitException(Symbol symbol)
        {
            if (!IsReportable(symbol))
                return;
            foreach (DeclarationBase exception in symbol.References)
            {
                if (IsExceptionExempt(exception))
                    continue;
                IMutableList<DeclarationBase> thrown = ThrownExceptionMap.GetValueOrDefault(symbol, null);
                if (thrown == null)
                    ThrownExceptionMap.SetValue(symbol, thrown = new KeyBuffer<DeclarationBase>(4));
                thrown.Add(exception);
            }
        }

        /// <summary>
        /// An exception tag in a symbol's documentation removes that exception from its thrown set.
        /// </summary>
        internal void VisitException(MemberSourceNode node)
        {
            Symbol symbol = node.Parent is FilterGroupNode group ? group.Parent as Symbol : null;
            DeclarationBase exception = node.Members.OptionalItem;
            if (symbol == null || exception == null)
                return;
            ThrownExceptionMap.GetValueOrDefault(symbol, null)?.Remove(exception);
        }
    }
}
