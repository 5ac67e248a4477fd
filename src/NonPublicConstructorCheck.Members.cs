internal sealed partial class NonPublicConstructorCheck
{
    private sealed partial class NonPublicConstructorVisitor
    {
        /// <summary>
        /// Constructors of the non-public types that the type pass leaves out (neither classes nor
        /// structs) get the same check.
        /// </summary>
        internal void VisitType(Symbol symbol)
        {
            ConstructorInitializer constructor = symbol as ConstructorInitializer;
            if (constructor == null || constructor.IsContained)
                return;
            DeclarationBase type = constructor.RequiredOwner;
            if (type.IsPublic || type.IsPartial || type is ClassSymbol2 || type is StructDeclaration)
                return;
            if (IsNonPublicConstructor(constructor))
                Reporter.Report(constructor, true, DiagnosticSeverity.Warning, "Constructor of a non-public type must be private or internal!");
        }
    }
}
