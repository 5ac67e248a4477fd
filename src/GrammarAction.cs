/// <summary>
/// Makes the object for a syntax node of the given kind (see Grammar.CreatePsi).
/// </summary>
internal delegate object GrammarAction(SourceText source, NameSyntax node, ScopedSettings settings);
