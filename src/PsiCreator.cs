/// <summary>
/// Makes the object for a syntax node of a grammar (the creators that GrammarBuilder binds to node
/// kinds; the same as <see cref="GrammarAction"/>).
/// </summary>
internal delegate object PsiCreator(SourceText source, NameSyntax node, ScopedSettings settings);
