/// <summary>Makes the object of a config-script syntax node (see GrammarBuilder.AddOption).</summary>
internal delegate object SyntaxHandler(SourceText source, NameSyntax node, ScopedSettings settings);
