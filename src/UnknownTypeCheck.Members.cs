internal sealed partial class UnknownTypeCheck
{
    private sealed partial class UnknownTypeVisitor
    {
        /// <summary>
        /// A type reference that resolves to no declaration names an unknown type.
        /// </summary>
        internal void CheckTypeNode(TypeReference type)
        {
            if (type.Reference.Resolved == null)
                Reporter.Report(type, true, DiagnosticSeverity.Error, "Unknown type: '{0}'", type.Reference.Target);
        }
    }
}
