/// <summary>Makes the object of a contract-grammar syntax node (see GrammarBuilder.With).</summary>
internal delegate object ConsumeCallback(SourceText source, NameSyntax node, ScopedSettings settings);
