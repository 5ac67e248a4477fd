internal sealed partial class AssertionAttributeCheck
{
    private sealed partial class AssertionAttributeVisitor
    {
        /// <summary>
        /// Calls into assertion methods that the method pass does not see (contained ones) are
        /// checked at the call: the called method must carry the [Assertion] attribute.
        /// </summary>
        internal void CheckAttributeUsage(Statement2 statement)
        {
            if (!AssertionUtil.IsAssertCall(statement))
                return;
            ClassSymbol3 method = ((MemberGroup2)((ReferenceNode2)statement).TargetRef.Target).Scope5.Resolved as ClassSymbol3;
            if (method.IsContained && !AnnotationExtensions.HasAnnotation(method, WellKnownNames.SerializableName))
                Reporter.Report(statement, true, DiagnosticSeverity.Info, "Assertion method must have [Assertion] attribute!");
        }
    }
}
