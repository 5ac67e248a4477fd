internal static class AttributeArgumentExtensions
{
	/// <summary>
	/// Reads an argument that must be a literal integer or a named constant.
	/// </summary>
	[HotPath]
	internal static int ReadIntArgument(this IRuleSetSource source, int index)
	{
		Expression value = source.Rules.GetAt(index);
		NamedCallExpression predicate = value as NamedCallExpression;

		LiteralExpression literal;
		IntegerLiteral constant;

		if (predicate != null)
		{
			// For a call with a parenthesized node the inner expression is kept, used below only
			// when the name is not one of the listed constants.
			ParenthesizedNode group = predicate.Node as ParenthesizedNode;

			if (group != null)
			{
				value = group.Group.Inner;
			}

			// Each named constant maps to a fixed integer 0 to 8; any other name falls through to
			// the literal check and then throws.
			switch (predicate.SymbolName.Text)
			{
				case "CCW":
					return 0;

				case "CW":
					return 1;

				case "EQUAL":
					return 2;

				case "EVEN":
					return 3;

				case "LINE":
					return 4;

				case "ODD":
					return 5;

				case "POINT":
					return 6;

				case "QUAD":
					return 7;

				case "TRIANGLE":
					return 8;
			}
		}

		literal = value as LiteralExpression;

		if (literal != null)
		{
			constant = literal.Literal as IntegerLiteral;

			if (constant != null)
			{
				return (int)constant.Value;
			}
		}

		// Anything but a listed name or an integer literal is rejected.
		throw ShaderGeneratorBase.CreateNotSupportedWithDetail(source, "Must be a literal integer expression.");
	}

	/// <summary>
	/// Reads an argument that must be a literal string.
	/// </summary>
	[HotPath]
	internal static string ReadStringArgument(this IRuleSetSource source, int index)
	{
		LiteralExpression literal = source.Rules.GetAt(index) as LiteralExpression;

		if (literal != null)
		{
			StringLiteral constant = literal.Literal as StringLiteral;

			if (constant != null)
			{
				return constant.Value;
			}
		}

		// Only a string literal is accepted; other expressions throw.
		throw ShaderGeneratorBase.CreateNotSupportedWithDetail(source, "Must be a literal string expression.");
	}

	/// <summary>
	/// Wraps the specified node into its semantic information.
	/// </summary>
	/// <typeparam name="T0">The type of node to wrap.</typeparam>
	/// <param name="a">The node to wrap.</param>
	/// <returns>The wrapped node.</returns>
	internal static SemanticInfo<T0> WrapAsValue<T0>(this T0 symbol) where T0 : SymbolNode
	{
		return new SemanticInfo<T0>(symbol);
	}
}
