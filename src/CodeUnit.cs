
internal sealed partial class CodeUnit : SymbolNode, ICompilationUnit
{
	/// <summary>
	/// Leading comment built by Consume_COMMENT, or null when the source has no COMMENT node; Clone
	/// passes it to the new unit unchanged.
	/// </summary>
	private readonly DocCommentParser comment;

	/// <summary>
	/// The one top-level declaration, stored as returned by SymbolFinder.SubstituteIn with this
	/// unit; ApplyRules reports an error when it is null.
	/// </summary>
	private readonly SymbolModifier declaration;

	private readonly QualifiedName namespaceName;

	/// <summary>
	/// Using directives in source order, built by ArrayList.CopyOf from the constructor argument,
	/// which Consume_CODE_UNIT passes as null when there is no USINGS node.
	/// </summary>
	private readonly IIndexedList<QualifiedName> usings;

	[Indexed]
	public SymbolModifier Declaration
	{
		get
		{
			return this.declaration;
		}
	}

	[Indexed]
	public QualifiedName Namespace
	{
		get
		{
			return this.namespaceName;
		}
	}

	[Indexed]
	public IReadOnlyList<QualifiedName> Usings
	{
		get
		{
			return this.usings;
		}
	}

	/// <summary>
	/// Reads the whole file as UTF-8 text and passes it to LoadFile, so parsing from a file and
	/// parsing from a string follow the same path.
	/// </summary>
	[Factory]
	public static CodeUnit Parse(FilePath file)
	{
		return CodeUnit.LoadFile(PathExtensions.ReadAllText(file, TextEncoding.Utf8, true));
	}

	/// <summary>
	/// Parses the text starting at the grammar's "root" rule. The handlers registered in
	/// CreateGrammar turn each matched node into a model object by calling Consume on its child
	/// nodes. The cast throws InvalidCastException if the root result is not a CodeUnit.
	/// </summary>
	[Factory]
	public static CodeUnit LoadFile(string text)
	{
		return (CodeUnit)ParserExtensions.ParseToObject(CodeUnit.Grammar.GetInstance().GetRule("root"), text);
	}

	/// <summary>
	/// usings may be null; all other arguments are stored as given, apart from the declaration.
	/// </summary>
	public CodeUnit(DocCommentParser comment, QualifiedName namespaceName, SymbolModifier declaration, ISequence<QualifiedName> usings = null)
	{
		this.comment = comment;
		// The declaration is stored as returned by SymbolFinder.SubstituteIn with this new unit,
		// so Clone sends it through the same call again with the clone.
		this.declaration = SymbolFinder<SymbolModifier>.SubstituteIn(declaration, this);
		this.namespaceName = namespaceName;
		this.usings = ArrayList<QualifiedName>.CopyOf(usings, null);
	}

	/// <summary>
	/// Double dispatch: the visitor's CodeUnit overload is chosen here, and context is passed
	/// through as given.
	/// </summary>
	public override void Accept(IVisitor visitor, object context = null)
	{
		visitor.Visit(this, context);
	}

	/// <summary>
	/// The clone gets the same comment, namespace and declaration references, while the constructor
	/// runs the usings through ArrayList.CopyOf and the declaration through
	/// SymbolFinder.SubstituteIn again, this time with the new unit.
	/// </summary>
	public override SymbolNode Clone()
	{
		return new CodeUnit(this.comment, this.namespaceName, this.declaration, this.usings);
	}

	/// <summary>
	/// Base rules run first, then a null declaration is reported under the name "Declaration", so
	/// that error comes after any errors from the base class.
	/// </summary>
	public override void ApplyRules(ErrorCollector errors)
	{
		base.ApplyRules(errors);
		errors.CheckNotNull("Declaration", declaration);
	}

	/// <summary>
	/// Only the declaration decides triviality; the namespace and usings play no part.
	/// </summary>
	protected override bool IsTrivial()
	{
		return ExpressionHelper.IsTrivial(declaration);
	}

	/// <summary>
	/// Runs on the first use of the Grammar singleton and pairs each rule name with the handler
	/// that turns a matched node into a model object; "root" gets no handler. Several names share
	/// one handler: the five logical rules go to Consume_EXPR_LOGICAL, which picks its operator
	/// from node.RuleName, and the additive, equality, multiplicative, relational and shift rules
	/// go to Consume_EXPR_BINARY, which picks the operator from each operator node. A new rule name
	/// needs a matching Consume method.
	/// </summary>
	[Configure]
	private static Grammar CreateGrammar()
	{
		return global::Grammar.Create(147).Add("root").Add("ARG", new GrammarAction(CodeUnit.Consume_ARG)).Add("ATTRIB", new GrammarAction(CodeUnit.Consume_ATTRIB)).Add("ATTRIBS", new GrammarAction(CodeUnit.Consume_ATTRIBS)).Add("CODE-UNIT", new GrammarAction(CodeUnit.Consume_CODE_UNIT)).Add("COMMENT", new GrammarAction(CodeUnit.Consume_COMMENT)).Add("DECL", new GrammarAction(CodeUnit.Consume_DECL)).Add("EXPR-ADD", new GrammarAction(CodeUnit.Consume_EXPR_BINARY)).Add("EXPR-ASSIGN", new GrammarAction(CodeUnit.Consume_EXPR_ASSIGN)).Add("EXPR-BRACE", new GrammarAction(CodeUnit.Consume_EXPR_BRACE)).Add("EXPR-COND", new GrammarAction(CodeUnit.Consume_EXPR_COND)).Add("EXPR-COND-AND", new GrammarAction(CodeUnit.Consume_EXPR_LOGICAL)).Add("EXPR-COND-OR", new GrammarAction(CodeUnit.Consume_EXPR_LOGICAL)).Add("EXPR-DEFAULT", new GrammarAction(CodeUnit.Consume_EXPR_DEFAULT)).Add("EXPR-EQUAL", new GrammarAction(CodeUnit.Consume_EXPR_BINARY)).Add("EXPR-GENERIC", new GrammarAction(CodeUnit.Consume_EXPR_GENERIC)).Add("EXPR-LITERAL", new GrammarAction(CodeUnit.Consume_EXPR_LITERAL)).Add("EXPR-LOGIC-AND", new GrammarAction(CodeUnit.Consume_EXPR_LOGICAL)).Add("EXPR-LOGIC-OR", new GrammarAction(CodeUnit.Consume_EXPR_LOGICAL)).Add("EXPR-LOGIC-XOR", new GrammarAction(CodeUnit.Consume_EXPR_LOGICAL)).Add("EXPR-MUL", new GrammarAction(CodeUnit.Consume_EXPR_BINARY)).Add("EXPR-NAME", new GrammarAction(CodeUnit.Consume_EXPR_NAME)).Add("EXPR-NEW", new GrammarAction(CodeUnit.Consume_EXPR_NEW)).Add("EXPR-RELATE", new GrammarAction(CodeUnit.Consume_EXPR_BINARY)).Add("EXPR-SHIFT", new GrammarAction(CodeUnit.Consume_EXPR_BINARY)).Add("EXPR-SUFFIX", new GrammarAction(CodeUnit.Consume_EXPR_SUFFIX)).Add("EXPR-UNARY", new GrammarAction(CodeUnit.Consume_EXPR_UNARY)).Add("ITEM", new GrammarAction(CodeUnit.Consume_ITEM)).Add("LITERAL-CHAR", new GrammarAction(CodeUnit.Consume_LITERAL_CHAR)).Add("LITERAL-HEX", new GrammarAction(CodeUnit.Consume_LITERAL_HEX)).Add("LITERAL-NUMBER", new GrammarAction(CodeUnit.Consume_LITERAL_NUMBER)).Add("LITERAL-SIMPLE", new GrammarAction(CodeUnit.Consume_LITERAL_SIMPLE)).Add("LITERAL-STRING", new GrammarAction(CodeUnit.Consume_LITERAL_STRING)).Add("MEMBER", new GrammarAction(CodeUnit.Consume_MEMBER)).Add("MODIFIERS", new GrammarAction(CodeUnit.Consume_MODIFIERS)).Add("PARAM", new GrammarAction(CodeUnit.Consume_PARAM)).Add("PARAMS", new GrammarAction(CodeUnit.Consume_PARAMS)).Add("REGION", new GrammarAction(CodeUnit.Consume_REGION)).Add("STAT-BLOCK", new GrammarAction(CodeUnit.Consume_STAT_BLOCK)).Add("STAT-COMMENT", new GrammarAction(CodeUnit.Consume_STAT_COMMENT)).Add("STAT-DEBUG", new GrammarAction(CodeUnit.Consume_STAT_DEBUG)).Add("STAT-DO", new GrammarAction(CodeUnit.Consume_STAT_DO)).Add("STAT-EXPR", new GrammarAction(CodeUnit.Consume_STAT_EXPR)).Add("STAT-FOR", new GrammarAction(CodeUnit.Consume_STAT_FOR)).Add("STAT-FOREACH", new GrammarAction(CodeUnit.Consume_STAT_FOREACH)).Add("STAT-IF", new GrammarAction(CodeUnit.Consume_STAT_IF)).Add("STAT-NATIVE", new GrammarAction(CodeUnit.Consume_STAT_NATIVE)).Add("STAT-RETURN", new GrammarAction(CodeUnit.Consume_STAT_RETURN)).Add("STAT-SIMPLE", new GrammarAction(CodeUnit.Consume_STAT_SIMPLE)).Add("STAT-SWITCH", new GrammarAction(CodeUnit.Consume_STAT_SWITCH)).Add("STAT-THROW", new GrammarAction(CodeUnit.Consume_STAT_THROW)).Add("STAT-TRY", new GrammarAction(CodeUnit.Consume_STAT_TRY)).Add("STAT-VARIABLE", new GrammarAction(CodeUnit.Consume_STAT_VARIABLE)).Add("STAT-WHILE", new GrammarAction(CodeUnit.Consume_STAT_WHILE)).Add("TYPE-ARRAY", new GrammarAction(CodeUnit.Consume_TYPE_ARRAY)).Add("TYPE-GENERIC", new GrammarAction(CodeUnit.Consume_TYPE_GENERIC)).Add("TYPE-NAME", new GrammarAction(CodeUnit.Consume_TYPE_NAME)).Add("TYPE-SIMPLE", new GrammarAction(CodeUnit.Consume_TYPE_SIMPLE)).Add("VAR", new GrammarAction(CodeUnit.Consume_VAR)).Add("XMLDOC", new GrammarAction(CodeUnit.Consume_XMLDOC)).Add((IItemSource<GrammarSymbol>)null);
	}

	/// <summary>
	/// The expression comes from the last chunk, and the first chunk's rule name gives the pass
	/// mode: REF gives 0, OUT gives -1 and anything else gives 1. Consume_PARAM uses the same
	/// coding.
	/// </summary>
	private static object Consume_ARG(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		return new Argument((Expression)node.LastChunk.Consume(source, settings), node.Chunk.RuleName == "REF" ? 0 : node.Chunk.RuleName == "OUT" ? -1 : 1);
	}

	/// <summary>
	/// Operand 0 is the attribute's type name, and the location is copied from it for error
	/// reports; every later operand is one argument expression, in source order.
	/// </summary>
	private static object Consume_ATTRIB(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ValueTypeNode value = new ValueTypeNode(new QualifiedName(node.Chunk.Consume(source)));
		value.SetLocation(node.Chunk.Location);
		IIndexedList<Expression> arguments = new ArrayList<Expression>(12);
		for (int i = 1; i < node.OperandCount; i++)
		{
			arguments.Add((Expression)node.Operand(i).Consume(source, settings));
		}
		return new AttributeSymbol(value, arguments);
	}

	/// <summary>
	/// Returns the bare list, not a wrapper object, because Consume_DECL, Consume_MEMBER and
	/// Consume_PARAM cast the result straight to IIndexedList&lt;AttributeSymbol&gt;.
	/// </summary>
	private static object Consume_ATTRIBS(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		IIndexedList<AttributeSymbol> attributes = new ArrayList<AttributeSymbol>(12);
		for (int i = 0; i < node.OperandCount; i++)
		{
			attributes.Add((AttributeSymbol)node.Operand(i).Consume(source, settings));
		}
		return attributes;
	}

	/// <summary>
	/// The last chunk holds both the namespace name (its first chunk) and the declaration (its
	/// second chunk). COMMENT and USINGS are optional, and a missing USINGS node gives null usings
	/// rather than an empty list.
	/// </summary>
	private static object Consume_CODE_UNIT(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		NameSyntax commentNode = node.Operand("COMMENT");
		DocCommentParser comment = (commentNode != null) ? ((DocCommentParser)commentNode.Consume(source, settings)) : null;
		QualifiedName namespaceName = new QualifiedName(source, node.LastChunk.Chunk);
		IIndexedList<QualifiedName> usings;
		NameSyntax usingsNode = node.Operand("USINGS");
		if (usingsNode != null)
		{
			usings = new ArrayList<QualifiedName>(12);
			for (int i = 0; i < usingsNode.OperandCount; i++)
			{
				usings.Add(new QualifiedName(source, usingsNode.Operand(i)));
			}
		}
		else
		{
			usings = null;
		}
		SymbolModifier declaration = (SymbolModifier)node.LastChunk.ChunkB.Consume(source, settings);
		return new CodeUnit(comment, namespaceName, declaration, usings);
	}

	/// <summary>
	/// Joins the text of each operand with one FormatOptions.NewLine between each pair and none at
	/// the end, so three comment lines give two separators. The joined text is then passed to
	/// DocCommentParser.FromText.
	/// </summary>
	private static object Consume_COMMENT(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		CharArrayBuilder text = new CharArrayBuilder(32);
		for (int i = 0; i < node.OperandCount; i++)
		{
			if (i > 0)
			{
				text.AppendRepeated(FormatOptions.NewLine, 1);
			}
			text.Append(node.Operand(i).Consume(source));
		}
		return DocCommentParser.FromText(text.ToString());
	}

	/// <summary>
	/// The modifiers node is expected at OperandCount - 2, just before the body in LastChunk, with
	/// optional XMLDOC and ATTRIBS ahead of it. The body's rule name picks what gets built, and an
	/// unknown rule name throws a ParseFailure that names this method.
	/// </summary>
	private static object Consume_DECL(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		NameSyntax docNode = node.Operand("XMLDOC");
		DocComment doc = (docNode != null) ? ((DocComment)docNode.Consume(source, settings)) : null;
		NameSyntax attributesNode = node.Operand("ATTRIBS");
		IIndexedList<AttributeSymbol> attributes = (attributesNode != null) ? ((IIndexedList<AttributeSymbol>)attributesNode.Consume(source, settings)) : null;
		RenderFlags modifiers = ValueBox<RenderFlags>.Unbox(node.Operand(node.OperandCount - 2).Consume(source, settings), RenderFlags.None);
		NameSyntax body = node.LastChunk;
		string ruleName = body.RuleName;
		if (ruleName == "CLASS" || ruleName == "INTERFACE" || ruleName == "STRUCT")
		{
			MethodName name = new MethodName(body.Chunk.Consume(source));
			// Returns an empty list, not null, when there are no type parameters.
			IIndexedList<TypeParameterConstraint> typeParams = CodeUnit.Consume_TYPE_PARAMS(source, settings, body);
			IIndexedList<ValueTypeNode> baseTypes;
			// Members are always a list, possibly empty, while base types stay null when there is
			// no BASE-TYPES node.
			IIndexedList<MemberGroup> members = new ArrayList<MemberGroup>(12);
			NameSyntax membersNode = body.LastChunk;
			for (int i = 0; i < membersNode.OperandCount; i++)
			{
				members.Add((MemberGroup)membersNode.Operand(i).Consume(source, settings));
			}
			NameSyntax baseTypesNode = body.Operand("BASE-TYPES");
			if (baseTypesNode != null)
			{
				baseTypes = new ArrayList<ValueTypeNode>(12);
				for (int i = 0; i < baseTypesNode.OperandCount; i++)
				{
					baseTypes.Add((ValueTypeNode)baseTypesNode.Operand(i).Consume(source, settings));
				}
			}
			else
			{
				baseTypes = null;
			}
			// The kind is passed as a number: STRUCT gives -1, INTERFACE gives 1 and CLASS gives
			// 0.
			return new ClassSymbol(modifiers, (ruleName == "STRUCT") ? (-1) : ((ruleName != "CLASS") ? 1 : 0), name, doc, attributes, typeParams, baseTypes, members);
		}
		if (ruleName == "DELEGATE")
		{
			// The body's first chunk holds both the return type and the name, as in
			// Consume_MEMBER's METHOD branch.
			TypeSymbol returnType = (TypeSymbol)body.Chunk.Chunk.Consume(source, settings);
			MethodName name = new MethodName(body.Chunk.ChunkB.Consume(source));
			IIndexedList<TypeParameterConstraint> typeParams = CodeUnit.Consume_TYPE_PARAMS(source, settings, body);
			IIndexedList<ParameterInfo> parameters = (IIndexedList<ParameterInfo>)body.Operand("PARAMS").Consume(source, settings);
			return new DelegateSymbol(modifiers, returnType, name, doc, attributes, typeParams, parameters);
		}
		if (ruleName == "ENUM")
		{
			MethodName name = new MethodName(body.Chunk.Consume(source));
			IIndexedList<ParameterSymbol> items = new ArrayList<ParameterSymbol>(12);
			// Operand 0 is the enum name, so the items start at 1; each item comes from
			// Consume_ITEM.
			for (int i = 1; i < body.OperandCount; i++)
			{
				items.Add((ParameterSymbol)body.Operand(i).Consume(source, settings));
			}
			return new ParameterList(modifiers, name, doc, attributes, items);
		}
		throw ParseFailure.BugFound(node, null).Locate("CxCodeUnit.Consume_DECL", source);
	}

	/// <summary>
	/// Folds from the right, so assignments group right to left. With operands a, op1, b, op2, c
	/// (count 5), the result starts as c; i = 2 gives b op2 c, and i = 0 gives a op1 (b op2 c).
	/// Even indexes hold the targets and odd indexes the operators.
	/// </summary>
	private static object Consume_EXPR_ASSIGN(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Expression expression = (Expression)node.LastChunk.Consume(source, settings);
		for (int i = node.OperandCount - 3; i >= 0; i -= 2)
		{
			NameSyntax operatorNode = node.Operand(i + 1);
			Level @operator;
			if (operatorNode.RuleName == "SET")
			{
				@operator = Level.Assign;
			}
			else if (operatorNode.RuleName == "MUL")
			{
				@operator = Level.MultiplyAssign;
			}
			else if (operatorNode.RuleName == "DIV")
			{
				@operator = Level.DivideAssign;
			}
			else if (operatorNode.RuleName == "MOD")
			{
				@operator = Level.ModuloAssign;
			}
			else if (operatorNode.RuleName == "ADD")
			{
				@operator = Level.AddAssign;
			}
			else if (operatorNode.RuleName == "SUB")
			{
				@operator = Level.SubtractAssign;
			}
			else if (operatorNode.RuleName == "SHL")
			{
				@operator = Level.ShiftLeftAssign;
			}
			else if (operatorNode.RuleName == "SHR")
			{
				@operator = Level.ShiftRightAssign;
			}
			else if (operatorNode.RuleName == "AND")
			{
				@operator = Level.AndAssign;
			}
			else if (operatorNode.RuleName == "XOR")
			{
				@operator = Level.XOrAssign;
			}
			else if (operatorNode.RuleName == "OR")
			{
				@operator = Level.OrAssign;
			}
			else
			{
				throw ParseFailure.BugFound(node, null).Locate("CxCodeUnit.Consume_EXPR_ASSIGN", source);
			}
			expression = new BinaryExpression((Expression)node.Operand(i).Consume(source, settings), @operator, expression);
		}
		return expression;
	}

	/// <summary>
	/// Folds from the left, so operators at one precedence level group left to right. With operands
	/// a, op1, b, op2, c, the loop builds (a op1 b) first, then ((a op1 b) op2 c). An unknown
	/// operator rule name throws a ParseFailure.
	/// </summary>
	private static object Consume_EXPR_BINARY(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Expression expression = (Expression)node.Chunk.Consume(source, settings);
		for (int i = 2; i < node.OperandCount; i += 2)
		{
			NameSyntax operatorNode = node.Operand(i - 1);
			Level @operator;
			if (operatorNode.RuleName == "MUL")
			{
				@operator = Level.Multiply;
			}
			else if (operatorNode.RuleName == "DIV")
			{
				@operator = Level.Divide;
			}
			else if (operatorNode.RuleName == "MOD")
			{
				@operator = Level.Modulo;
			}
			else if (operatorNode.RuleName == "ADD")
			{
				@operator = Level.Add;
			}
			else if (operatorNode.RuleName == "SUB")
			{
				@operator = Level.Subtract;
			}
			else if (operatorNode.RuleName == "SHL")
			{
				@operator = Level.ShiftLeft;
			}
			else if (operatorNode.RuleName == "SHR")
			{
				@operator = Level.ShiftRight;
			}
			else if (operatorNode.RuleName == "LEQ")
			{
				@operator = Level.LessEqual;
			}
			else if (operatorNode.RuleName == "LT")
			{
				@operator = Level.Less;
			}
			else if (operatorNode.RuleName == "GEQ")
			{
				@operator = Level.GreaterEqual;
			}
			else if (operatorNode.RuleName == "GT")
			{
				@operator = Level.Greater;
			}
			else if (operatorNode.RuleName == "IS")
			{
				@operator = Level.Is;
			}
			else if (operatorNode.RuleName == "AS")
			{
				@operator = Level.As;
			}
			else if (operatorNode.RuleName == "EQ")
			{
				@operator = Level.Equal;
			}
			else if (operatorNode.RuleName == "NEQ")
			{
				@operator = Level.NotEqual;
			}
			else
			{
				throw ParseFailure.BugFound(node, null).Locate("CxCodeUnit.Consume_EXPR_BINARY", source);
			}
			expression = new BinaryExpression(expression, @operator, (Expression)node.Operand(i).Consume(source, settings));
		}
		return expression;
	}

	/// <summary>
	/// Parentheses add no node: the inner expression is returned as is.
	/// </summary>
	private static object Consume_EXPR_BRACE(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		return node.Chunk.Consume(source, settings);
	}

	private static object Consume_EXPR_COND(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Expression condition = (Expression)node.Chunk.Consume(source, settings);
		Expression then = (Expression)node.ChunkB.Consume(source, settings);
		Expression otherwise = (Expression)node.ChunkC.Consume(source, settings);
		return new ConditionalExpression(condition, then, otherwise);
	}

	private static object Consume_EXPR_DEFAULT(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		return new DefaultExpression((TypeSymbol)node.Chunk.Consume(source, settings));
	}

	/// <summary>
	/// Operand 0 is the name and every later operand is a type argument. The NamedCallExpression
	/// this returns is the type that the MEMBER suffix in Consume_EXPR_SUFFIX casts to.
	/// </summary>
	private static object Consume_EXPR_GENERIC(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		IIndexedList<TypeSymbol> typeArguments = new ArrayList<TypeSymbol>(12);
		for (int i = 1; i < node.OperandCount; i++)
		{
			typeArguments.Add((TypeSymbol)node.Operand(i).Consume(source, settings));
		}
		return new NamedCallExpression(new MethodName(node.Chunk.Consume(source)), typeArguments);
	}

	private static object Consume_EXPR_LITERAL(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		return new LiteralExpression((Literal)node.Chunk.Consume(source, settings));
	}

	/// <summary>
	/// All operands in one node share the same operator, which comes from the node's own rule name,
	/// since CreateGrammar sends five rules here. a || b || c becomes ((a || b) || c).
	/// </summary>
	private static object Consume_EXPR_LOGICAL(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Expression expression = (Expression)node.Chunk.Consume(source, settings);
		Level @operator;
		if (node.RuleName == "EXPR-LOGIC-AND")
		{
			@operator = Level.LogicalAnd;
		}
		else if (node.RuleName == "EXPR-LOGIC-OR")
		{
			@operator = Level.LogicalOr;
		}
		else if (node.RuleName == "EXPR-LOGIC-XOR")
		{
			@operator = Level.LogicalXOr;
		}
		else if (node.RuleName == "EXPR-COND-AND")
		{
			@operator = Level.ConditionalAnd;
		}
		else if (node.RuleName == "EXPR-COND-OR")
		{
			@operator = Level.ConditionalOr;
		}
		else
		{
			throw ParseFailure.BugFound(node, null).Locate("CxCodeUnit.Consume_EXPR_LOGICAL", source);
		}
		for (int i = 1; i < node.OperandCount; i++)
		{
			expression = new BinaryExpression(expression, @operator, (Expression)node.Operand(i).Consume(source, settings));
		}
		return expression;
	}

	/// <summary>
	/// Same result type as Consume_EXPR_GENERIC, but with null type arguments, which marks a plain
	/// name.
	/// </summary>
	private static object Consume_EXPR_NAME(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		return new NamedCallExpression(new MethodName(node.Consume(source)), null);
	}

	private static object Consume_EXPR_NEW(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		TypeSymbol type = (TypeSymbol)node.Chunk.Consume(source, settings);
		NameSyntax creation = node.ChunkB;
		// ARRAY1 and OBJECT both build an ArrayCreation from the declared type and a list of
		// argument expressions. ARRAY2 instead turns the type into an array whose rank is the
		// creation node's operand count, with the size taken from its first chunk.
		if (creation.RuleName == "ARRAY1" || creation.RuleName == "OBJECT")
		{
			IIndexedList<Expression> arguments = new ArrayList<Expression>(12);
			for (int i = 0; i < creation.OperandCount; i++)
			{
				arguments.Add((Expression)creation.Operand(i).Consume(source, settings));
			}
			return new ArrayCreation(type, arguments);
		}
		if (creation.RuleName == "ARRAY2")
		{
			Expression size = (Expression)creation.Chunk.Consume(source, settings);
			return new ArrayCreation(type.MakeArray(creation.OperandCount), size);
		}
		throw ParseFailure.BugFound(creation, null).Locate("CxCodeUnit.Consume_EXPR_NEW", source);
	}

	/// <summary>
	/// Suffixes apply left to right, each one wrapping the previous result. For a.b(c)[d], the
	/// operands are a, MEMBER, CALL and INDEX. Each new node gets a location that joins the old
	/// expression's location with the suffix's location, so the span grows with each suffix.
	/// </summary>
	private static object Consume_EXPR_SUFFIX(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Expression expression = (Expression)node.Chunk.Consume(source, settings);
		for (int i = 1; i < node.OperandCount; i++)
		{
			NameSyntax suffix = node.Operand(i);
			// The location is computed before the expression is replaced, because it has to start
			// from the inner expression's span.
			Point location = expression.Location.Union(suffix.Location);
			if (suffix.RuleName == "CALL")
			{
				IIndexedList<Argument> arguments = new ArrayList<Argument>(12);
				for (int j = 0; j < suffix.OperandCount; j++)
				{
					arguments.Add((Argument)suffix.Operand(j).Consume(source, settings));
				}
				expression = new InvocationExpression(expression, arguments);
			}
			else if (suffix.RuleName == "MEMBER")
			{
				expression = new MemberAccessExpression(expression, (NamedCallExpression)suffix.Chunk.Consume(source, settings));
			}
			else if (suffix.RuleName == "INDEX")
			{
				expression = new IndexExpression(expression, (Expression)suffix.Chunk.Consume(source, settings));
			}
			else if (suffix.RuleName == "INC" || suffix.RuleName == "DEC")
			{
				expression = new UnaryExpression(expression, (suffix.RuleName == "INC") ? Priority.IncrementPost : Priority.DecrementPost);
			}
			else
			{
				throw ParseFailure.BugFound(suffix, null).Locate("CxCodeUnit.Consume_EXPR_SUFFIX", source);
			}
			expression.SetLocation(location);
		}
		return expression;
	}

	/// <summary>
	/// Prefixes apply from the one nearest the operand outward. For -!x, the operands are NEG, NOT
	/// and x (count 3): i = 1 gives !x, then i = 0 gives -(!x).
	/// </summary>
	private static object Consume_EXPR_UNARY(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Expression expression = (Expression)node.LastChunk.Consume(source, settings);
		for (int i = node.OperandCount - 2; i >= 0; i--)
		{
			NameSyntax prefix = node.Operand(i);
			Point location = expression.Location.Union(prefix.Location);
			Priority @operator;
			if (prefix.RuleName == "INC")
			{
				@operator = Priority.IncrementPre;
			}
			else if (prefix.RuleName == "POS")
			{
				@operator = Priority.Plus;
			}
			else if (prefix.RuleName == "DEC")
			{
				@operator = Priority.DecrementPre;
			}
			else if (prefix.RuleName == "NEG")
			{
				@operator = Priority.Minus;
			}
			else if (prefix.RuleName == "NOT")
			{
				@operator = Priority.Negation;
			}
			else if (prefix.RuleName == "INV")
			{
				@operator = Priority.Invert;
			}
			else
			{
				// A cast wraps the expression and skips the SetLocation at the end of the loop by
				// using continue. Every other unknown prefix throws.
				if (prefix.RuleName == "CAST")
				{
					expression = new CastExpression(expression, (TypeSymbol)prefix.Chunk.Consume(source, settings));
					continue;
				}
				throw ParseFailure.BugFound(node, null).Locate("CxCodeUnit.Consume_EXPR_UNARY", source);
			}
			expression = new UnaryExpression(expression, @operator);
			expression.SetLocation(location);
		}
		return expression;
	}

	/// <summary>
	/// The name sits at OperandCount - 2 and the value in the last chunk, with an optional XMLDOC
	/// ahead of them. Consume_DECL gathers these items for an enum.
	/// </summary>
	private static object Consume_ITEM(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		NameSyntax docNode = node.Operand("XMLDOC");
		DocComment doc = (docNode != null) ? ((DocComment)docNode.Consume(source, settings)) : null;
		MethodName name = new MethodName(node.Operand(node.OperandCount - 2).Consume(source));
		Expression value = (Expression)node.LastChunk.Consume(source, settings);
		return new ParameterSymbol(name, value, doc);
	}

	/// <summary>
	/// Drops the surrounding quotes, unescapes what remains and keeps its first character. For
	/// '\n', the four source characters become the two-character escape, which then becomes one
	/// newline.
	/// </summary>
	private static object Consume_LITERAL_CHAR(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		string text = node.Consume(source);
		return new CharLiteral(CharLiteral.EscapeTable.EscapeRaw(text.Substring(1, text.Length - 2))[0]);
	}

	/// <summary>
	/// A trailing l or L marks a long and is cut off together with the two-character prefix. "0x1A"
	/// (length 4) keeps Substring(2, 2) = "1A", and "0xFFL" (length 5) keeps Substring(2, 2) = "FF"
	/// with isLong set.
	/// </summary>
	private static object Consume_LITERAL_HEX(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		string text = node.Consume(source);
		bool isLong = text.EndsWith("l") || text.EndsWith("L");
		text = text.Substring(2, text.Length - (isLong ? 3 : 2));
		return new IntegerLiteral(NumberParser.ParseInteger(text, NumberStyle.Hexadecimal), true, isLong);
	}

	/// <summary>
	/// A trailing f or F is removed first. Any float suffix, '.', 'e' or 'E' then gives a
	/// RealLiteral, so "1.5f" gives 1.5 as a float and "1e3" gives a double. Otherwise a trailing l
	/// or L is removed and sets isLong, so "10L" gives the integer 10 as a long.
	/// </summary>
	private static object Consume_LITERAL_NUMBER(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		string text = node.Consume(source);
		bool isFloat = text.EndsWith("f") || text.EndsWith("F");
		if (isFloat)
		{
			text = text.Substring(0, text.Length - 1);
		}
		if (isFloat || text.Contains(".") || text.Contains("e") || text.Contains("E"))
		{
			return new RealLiteral(NumberParser.ParseDouble(text), isFloat);
		}
		bool isLong = text.EndsWith("l") || text.EndsWith("L");
		if (isLong)
		{
			text = text.Substring(0, text.Length - 1);
		}
		return new IntegerLiteral(NumberParser.ParseInteger(text, NumberStyle.Default), false, isLong);
	}

	private static object Consume_LITERAL_SIMPLE(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		return LiteralValues.FromKeyword(node.Consume(source));
	}

	/// <summary>
	/// A verbatim literal drops "@\"" and the closing quote, while a regular one drops only the two
	/// quotes. @"abc" (length 6) keeps Substring(2, 3) = "abc", and "abc" (length 5) keeps
	/// Substring(1, 3). Each form is unescaped by its own escaper.
	/// </summary>
	private static object Consume_LITERAL_STRING(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		string text = node.Consume(source);
		TextEscaper escaper;
		bool isVerbatim;
		if (text.StartsWith("@"))
		{
			escaper = StringLiteral.Verbatim;
			text = text.Substring(2, text.Length - 3);
			isVerbatim = true;
		}
		else
		{
			escaper = StringLiteral.Regular;
			text = text.Substring(1, text.Length - 2);
			isVerbatim = false;
		}
		return new StringLiteral(escaper.EscapeRaw(text), isVerbatim);
	}

	/// <summary>
	/// Uses the same layout as Consume_DECL: optional XMLDOC and ATTRIBS, modifiers at OperandCount
	/// - 2, and the member itself in the last chunk, chosen by its rule name. An unknown rule name
	/// throws a ParseFailure.
	/// </summary>
	private static object Consume_MEMBER(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		NameSyntax docNode = node.Operand("XMLDOC");
		DocComment doc = (docNode != null) ? ((DocComment)docNode.Consume(source, settings)) : null;
		NameSyntax attributesNode = node.Operand("ATTRIBS");
		IIndexedList<AttributeSymbol> attributes = (attributesNode != null) ? ((IIndexedList<AttributeSymbol>)attributesNode.Consume(source, settings)) : null;
		RenderFlags modifiers = ValueBox<RenderFlags>.Unbox(node.Operand(node.OperandCount - 2).Consume(source, settings), RenderFlags.None);
		NameSyntax member = node.LastChunk;
		if (member.RuleName == "CONSTANT")
		{
			return new ConstantMember(modifiers, (ConstantSymbol)member.Chunk.Consume(source, settings), doc, attributes);
		}
		if (member.RuleName == "CONSTRUCTOR")
		{
			string name = member.Chunk.Consume(source);
			IIndexedList<ParameterInfo> parameters = (IIndexedList<ParameterInfo>)member.ChunkB.Consume(source, settings);
			IIndexedList<Expression> baseArguments;
			// Base-call arguments stay null when there is no BASE node, so "no base call" can be
			// told apart from "base()" with an empty list.
			NameSyntax baseNode = member.Operand("BASE");
			if (baseNode != null)
			{
				baseArguments = new ArrayList<Expression>(12);
				for (int i = 0; i < baseNode.OperandCount; i++)
				{
					baseArguments.Add((Expression)baseNode.Operand(i).Consume(source, settings));
				}
			}
			else
			{
				baseArguments = null;
			}
			Block body = (Block)member.LastChunk.Consume(source, settings);
			return new MethodSymbol(modifiers, new MethodName(name), body, doc, attributes, parameters, baseArguments);
		}
		if (member.RuleName == "FIELD")
		{
			return new StructField(modifiers, (ConstantSymbol)member.Chunk.Consume(source, settings), doc, attributes);
		}
		// An indexer is a PropertySymbol named MethodName.This whose parameter comes from the
		// second chunk. For each accessor, a node with no operands counts as present but has a
		// null body.
		if (member.RuleName == "INDEXER")
		{
			TypeSymbol type = (TypeSymbol)member.Chunk.Consume(source, settings);
			ConstantSymbol parameter = (ConstantSymbol)member.ChunkB.Consume(source, settings);
			Block getter;
			bool hasGetter;
			NameSyntax getterNode = member.Operand("GETTER");
			if (getterNode != null)
			{
				hasGetter = true;
				getter = (getterNode.OperandCount == 0) ? null : ((Block)getterNode.Chunk.Consume(source, settings));
			}
			else
			{
				hasGetter = false;
				getter = null;
			}
			Block setter;
			bool hasSetter;
			NameSyntax setterNode = member.Operand("SETTER");
			if (setterNode != null)
			{
				hasSetter = true;
				setter = (setterNode.OperandCount == 0) ? null : ((Block)setterNode.Chunk.Consume(source, settings));
			}
			else
			{
				hasSetter = false;
				setter = null;
			}
			// Access coding: both accessors give 0, a getter alone gives 1, and anything else
			// gives -1, which includes a setter alone and also no accessor at all.
			int access = (hasGetter & hasSetter) ? 0 : (hasGetter ? 1 : (-1));
			return new PropertySymbol(modifiers, type, MethodName.This, doc, attributes, access, getter, setter, parameter);
		}
		if (member.RuleName == "METHOD")
		{
			// A missing BODY node leaves the body null, which is how the code records a method
			// with no body.
			NameSyntax bodyNode = member.Operand("BODY");
			Block body = (bodyNode != null) ? ((Block)bodyNode.Chunk.Consume(source, settings)) : null;
			TypeSymbol returnType = (TypeSymbol)member.Chunk.Chunk.Consume(source, settings);
			string name = member.Chunk.ChunkB.Consume(source);
			IIndexedList<TypeParameterConstraint> typeParams = CodeUnit.Consume_TYPE_PARAMS(source, settings, member);
			IIndexedList<ParameterInfo> parameters = (IIndexedList<ParameterInfo>)member.Operand("PARAMS").Consume(source, settings);
			return new OverloadCandidate(modifiers, returnType, new MethodName(name), doc, attributes, typeParams, parameters, body);
		}
		// The operator's return type is in the first chunk, its body in the last chunk, and the
		// operator itself is the second chunk's rule name, mapped to CxOperator. The
		// OverloadCandidate gets no type parameters, and its name comes from
		// MethodName.FromOperator.
		if (member.RuleName == "OPERATOR")
		{
			TypeSymbol returnType = (TypeSymbol)member.Chunk.Consume(source, settings);
			Block body = (Block)member.LastChunk.Consume(source, settings);
			string operatorName = member.ChunkB.RuleName;
			CxOperator op;
			if (operatorName == "EQ")
			{
				op = CxOperator.Equal;
			}
			else if (operatorName == "NEQ")
			{
				op = CxOperator.NotEqual;
			}
			else if (operatorName == "GEQ")
			{
				op = CxOperator.GreaterOrEqual;
			}
			else if (operatorName == "LEQ")
			{
				op = CxOperator.LessOrEqual;
			}
			else if (operatorName == "SHL")
			{
				op = CxOperator.ShiftLeft;
			}
			else if (operatorName == "SHR")
			{
				op = CxOperator.ShiftRight;
			}
			else if (operatorName == "AND")
			{
				op = CxOperator.And;
			}
			else if (operatorName == "DIV")
			{
				op = CxOperator.Divide;
			}
			else if (operatorName == "GT")
			{
				op = CxOperator.Greater;
			}
			else if (operatorName == "INV")
			{
				op = CxOperator.Invert;
			}
			else if (operatorName == "LT")
			{
				op = CxOperator.Less;
			}
			else if (operatorName == "MOD")
			{
				op = CxOperator.Modulo;
			}
			else if (operatorName == "MUL")
			{
				op = CxOperator.Multiply;
			}
			else if (operatorName == "NEG")
			{
				op = CxOperator.Minus;
			}
			else if (operatorName == "NOT")
			{
				op = CxOperator.Negation;
			}
			else if (operatorName == "OR")
			{
				op = CxOperator.Or;
			}
			else if (operatorName == "POS")
			{
				op = CxOperator.Plus;
			}
			else if (operatorName == "XOR")
			{
				op = CxOperator.XOr;
			}
			else
			{
				throw ParseFailure.BugFound(node, null).Locate("CxCodeUnit.Consume_MEMBER", source);
			}
			IIndexedList<ParameterInfo> parameters = (IIndexedList<ParameterInfo>)member.Operand("PARAMS").Consume(source, settings);
			return new OverloadCandidate(modifiers, returnType, MethodName.FromOperator(op), doc, attributes, null, parameters, body);
		}
		if (member.RuleName == "PROPERTY")
		{
			TypeSymbol type = (TypeSymbol)member.Chunk.Chunk.Consume(source, settings);
			string name = member.Chunk.ChunkB.Consume(source);
			Block getter;
			bool hasGetter;
			NameSyntax getterNode = member.Operand("GETTER");
			if (getterNode != null)
			{
				hasGetter = true;
				getter = (getterNode.OperandCount == 0) ? null : ((Block)getterNode.Chunk.Consume(source, settings));
			}
			else
			{
				hasGetter = false;
				getter = null;
			}
			Block setter;
			bool hasSetter;
			NameSyntax setterNode = member.Operand("SETTER");
			if (setterNode != null)
			{
				hasSetter = true;
				setter = (setterNode.OperandCount == 0) ? null : ((Block)setterNode.Chunk.Consume(source, settings));
			}
			else
			{
				hasSetter = false;
				setter = null;
			}
			// Same access coding as the indexer branch: 0 for both accessors, 1 for a getter
			// alone, otherwise -1.
			int access = (hasGetter & hasSetter) ? 0 : (hasGetter ? 1 : (-1));
			return new PropertySymbol(modifiers, type, new MethodName(name), doc, attributes, access, getter, setter, null);
		}
		throw ParseFailure.BugFound(node, null).Locate("CxCodeUnit.Consume_MEMBER", source);
	}

	/// <summary>
	/// Combines each recognized keyword's flag with OR, so a repeated keyword has no further effect
	/// and an unrecognized rule name is skipped without an error. The result is boxed because
	/// handlers return object; callers unbox it with RenderFlags.None as the default.
	/// </summary>
	private static object Consume_MODIFIERS(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		RenderFlags modifiers = RenderFlags.None;
		for (int i = 0; i < node.OperandCount; i++)
		{
			string ruleName = node.Operand(i).RuleName;
			if (ruleName == "PUBLIC")
			{
				modifiers |= RenderFlags.Public;
			}
			else if (ruleName == "PROTECTED")
			{
				modifiers |= RenderFlags.Protected;
			}
			else if (ruleName == "INTERNAL")
			{
				modifiers |= RenderFlags.Internal;
			}
			else if (ruleName == "NEW")
			{
				modifiers |= RenderFlags.New;
			}
			else if (ruleName == "ABSTRACT")
			{
				modifiers |= RenderFlags.Abstract;
			}
			else if (ruleName == "VIRTUAL")
			{
				modifiers |= RenderFlags.Virtual;
			}
			else if (ruleName == "OVERRIDE")
			{
				modifiers |= RenderFlags.Override;
			}
			else if (ruleName == "SEALED")
			{
				modifiers |= RenderFlags.Sealed;
			}
			else if (ruleName == "STATIC")
			{
				modifiers |= RenderFlags.Static;
			}
			else if (ruleName == "READONLY")
			{
				modifiers |= RenderFlags.ReadOnly;
			}
			else if (ruleName == "VOLATILE")
			{
				modifiers |= RenderFlags.Volatile;
			}
			else if (ruleName == "PARTIAL")
			{
				modifiers |= RenderFlags.Partial;
			}
		}
		return ValueBox<RenderFlags>.Box(modifiers);
	}

	/// <summary>
	/// Pass mode uses the same coding as Consume_ARG: OUT gives -1, REF gives 0, and neither gives
	/// 1. OUT is checked first, so a node with both gets -1. THIS only sets asThis.
	/// </summary>
	private static object Consume_PARAM(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConstantSymbol variable = (ConstantSymbol)node.LastChunk.Consume(source, settings);
		int passType = (node.Operand("OUT") != null) ? (-1) : ((node.Operand("REF") == null) ? 1 : 0);
		bool asThis = node.Operand("THIS") != null;
		NameSyntax attributesNode = node.Operand("ATTRIBS");
		IIndexedList<AttributeSymbol> attributes = (attributesNode != null) ? ((IIndexedList<AttributeSymbol>)attributesNode.Consume(source, settings)) : null;
		return new ParameterInfo(variable, passType, asThis, attributes);
	}

	private static object Consume_PARAMS(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		IIndexedList<ParameterInfo> parameters = new ArrayList<ParameterInfo>(12);
		for (int i = 0; i < node.OperandCount; i++)
		{
			parameters.Add((ParameterInfo)node.Operand(i).Consume(source, settings));
		}
		return parameters;
	}

	/// <summary>
	/// Operand 0 is the region text and the rest are member entries; Consume_DECL collects the
	/// resulting MemberGroup objects as a type's members.
	/// </summary>
	private static object Consume_REGION(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		string text = node.Chunk.Consume(source);
		IIndexedList<MemberEntry> members = new ArrayList<MemberEntry>(12);
		for (int i = 1; i < node.OperandCount; i++)
		{
			members.Add((MemberEntry)node.Operand(i).Consume(source, settings));
		}
		return new MemberGroup(text, members);
	}

	private static object Consume_STAT_BLOCK(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		IIndexedList<Statement> statements = new ArrayList<Statement>(12);
		for (int i = 0; i < node.OperandCount; i++)
		{
			statements.Add((Statement)node.Operand(i).Consume(source, settings));
		}
		return new Block(statements);
	}

	private static object Consume_STAT_COMMENT(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		return new CommentBlock((DocCommentParser)node.Chunk.Consume(source, settings));
	}

	private static object Consume_STAT_DEBUG(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		IIndexedList<Statement> statements = new ArrayList<Statement>(12);
		for (int i = 0; i < node.OperandCount; i++)
		{
			statements.Add((Statement)node.Operand(i).Consume(source, settings));
		}
		return new DebugBlock(statements);
	}

	private static object Consume_STAT_DO(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Block bodyThen = (Block)node.Chunk.Consume(source, settings);
		Expression condition = (Expression)node.ChunkB.Consume(source, settings);
		return new DoWhileStatement(bodyThen, condition);
	}

	private static object Consume_STAT_EXPR(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		return new ExpressionStatement((Expression)node.Chunk.Consume(source, settings));
	}

	/// <summary>
	/// VAR is optional and gives a null variable when missing. COND must be present, because its
	/// first chunk is read without a null check. The NEXT list is always created, so it is empty
	/// rather than null when there is no NEXT node.
	/// </summary>
	private static object Consume_STAT_FOR(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		NameSyntax variableNode = node.Operand("VAR");
		ConstantSymbol variable = (variableNode != null) ? ((ConstantSymbol)variableNode.Consume(source, settings)) : null;
		Expression condition = (Expression)node.Operand("COND").Chunk.Consume(source, settings);
		IIndexedList<Expression> next = new ArrayList<Expression>(12);
		NameSyntax nextNode = node.Operand("NEXT");
		if (nextNode != null)
		{
			for (int i = 0; i < nextNode.OperandCount; i++)
			{
				next.Add((Expression)nextNode.Operand(i).Consume(source, settings));
			}
		}
		return new ForStatement((Statement)node.LastChunk.Consume(source, settings), condition, variable, next);
	}

	private static object Consume_STAT_FOREACH(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConstantSymbol variable = (ConstantSymbol)node.Chunk.Consume(source, settings);
		Expression expr = (Expression)node.ChunkB.Consume(source, settings);
		Statement bodyThen = (Statement)node.LastChunk.Consume(source, settings);
		return new ForEachStatement(variable, expr, bodyThen);
	}

	private static object Consume_STAT_IF(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Expression condition = (Expression)node.Chunk.Consume(source, settings);
		Statement bodyThen = (Statement)node.ChunkB.Consume(source, settings);
		// An else branch exists only when the node has exactly three operands: condition,
		// then-branch and else-branch.
		Statement bodyElse = (node.OperandCount == 3) ? ((Statement)node.ChunkC.Consume(source, settings)) : null;
		return new IfStatement(condition, bodyThen, bodyElse);
	}

	private static object Consume_STAT_NATIVE(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		// The first chunk is parsed as a Guid128, and the second chunk's raw text is kept with the
		// tag "CS".
		return new AnnotatedStatement(Guid128.Parse(node.Chunk.Consume(source)), "CS", node.ChunkB.Consume(source));
	}

	private static object Consume_STAT_RETURN(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		// The return value is read only when there is exactly one operand; otherwise the statement
		// returns no value.
		return new ReturnStatement((node.OperandCount == 1) ? ((Expression)node.Chunk.Consume(source, settings)) : null);
	}

	private static object Consume_STAT_SIMPLE(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		return JumpStatement.FromKeyword(node.Consume(source));
	}

	/// <summary>
	/// Operand 0 is the switched expression. In a CASE node, operand 0 is the label and the
	/// statements start at 1; a DEFAULT node has a null label and its statements start at 0. Each
	/// case keeps its source location.
	/// </summary>
	private static object Consume_STAT_SWITCH(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Expression expr = (Expression)node.Chunk.Consume(source, settings);
		IIndexedList<SwitchCase> cases = new ArrayList<SwitchCase>(12);
		for (int i = 1; i < node.OperandCount; i++)
		{
			NameSyntax caseNode = node.Operand(i);
			Expression caseValue;
			if (caseNode.RuleName == "CASE")
			{
				caseValue = (Expression)caseNode.Chunk.Consume(source, settings);
			}
			else if (caseNode.RuleName == "DEFAULT")
			{
				caseValue = null;
			}
			else
			{
				throw ParseFailure.BugFound(node, null).Locate("CxCodeUnit.Consume_STAT_SWITCH", source);
			}
			IIndexedList<Statement> statements = new ArrayList<Statement>(12);
			for (int j = (caseValue != null) ? 1 : 0; j < caseNode.OperandCount; j++)
			{
				statements.Add((Statement)caseNode.Operand(j).Consume(source, settings));
			}
			SwitchCase switchCase = new SwitchCase(caseValue, statements);
			switchCase.SetLocation(caseNode.Location);
			cases.Add(switchCase);
		}
		return new SwitchStatement(expr, cases);
	}

	private static object Consume_STAT_THROW(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		// A throw with no operand gives a ThrowStatement with a null expression.
		if (node.OperandCount == 0)
		{
			return new ThrowStatement(null);
		}
		return new ThrowStatement((Expression)node.Chunk.Consume(source, settings));
	}

	private static object Consume_STAT_TRY(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Block bodyTry = (Block)node.Chunk.Consume(source, settings);
		NameSyntax catchNode = node.Operand("CATCH");
		ConstantSymbol exception;
		Block bodyCatch;
		if (catchNode != null)
		{
			// A catch node with exactly two operands has a type and a body but no variable name,
			// so TryStatement.IgnoreType is used as the name. Otherwise the name comes from the
			// second chunk. The type is always taken from the first chunk.
			exception = new ConstantSymbol((catchNode.OperandCount == 2) ? TryStatement.IgnoreType : new MethodName(catchNode.ChunkB.Consume(source)), (TypeSymbol)catchNode.Chunk.Consume(source, settings), null);
			exception.SetLocation(catchNode.Chunk.Location.Union(catchNode.ChunkB.Location));
			bodyCatch = (Block)catchNode.LastChunk.Consume(source, settings);
		}
		else
		{
			exception = null;
			bodyCatch = null;
		}
		// Catch and finally are both optional; each missing part leaves its values null.
		NameSyntax finallyNode = node.Operand("FINALLY");
		Block bodyFinally;
		if (finallyNode != null)
		{
			bodyFinally = (Block)finallyNode.Chunk.Consume(source, settings);
		}
		else
		{
			bodyFinally = null;
		}
		return new TryStatement(bodyTry, exception, bodyCatch, bodyFinally);
	}

	private static object Consume_STAT_VARIABLE(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		return new VariableStatement((ConstantSymbol)node.Chunk.Consume(source, settings));
	}

	private static object Consume_STAT_WHILE(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Statement bodyThen = (Statement)node.ChunkB.Consume(source, settings);
		Expression condition = (Expression)node.Chunk.Consume(source, settings);
		return new WhileStatement(bodyThen, condition);
	}

	/// <summary>
	/// Operand 0 is the element type, and the count of operands after it is passed to MakeArray.
	/// Three operands give MakeArray(2).
	/// </summary>
	private static object Consume_TYPE_ARRAY(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		return ((TypeSymbol)node.Chunk.Consume(source, settings)).MakeArray(node.OperandCount - 1);
	}

	/// <summary>
	/// The first chunk is the generic type's qualified name and every later operand is one type
	/// argument, in order.
	/// </summary>
	private static object Consume_TYPE_GENERIC(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		IIndexedList<TypeSymbol> typeArguments = new ArrayList<TypeSymbol>(12);
		for (int i = 1; i < node.OperandCount; i++)
		{
			typeArguments.Add((TypeSymbol)node.Operand(i).Consume(source, settings));
		}
		return new GenericTypeReference(new QualifiedName(source, node.Chunk), typeArguments);
	}

	private static object Consume_TYPE_NAME(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		return new ValueTypeNode(new QualifiedName(source, node));
	}

	/// <summary>
	/// Shared by Consume_DECL and Consume_MEMBER for classes, interfaces, structs, delegates and
	/// methods. Variance is -1 for OUT, 1 for IN and 0 otherwise. For each type parameter, the
	/// CONSTRAINTS clauses are searched by the text of their first chunk.
	/// </summary>
	private static IIndexedList<TypeParameterConstraint> Consume_TYPE_PARAMS(SourceText source, ScopedSettings settings, NameSyntax node)
	{
		IIndexedList<TypeParameterConstraint> typeParams = new ArrayList<TypeParameterConstraint>(12);
		NameSyntax paramsNode = node.Operand("TYPE-PARAMS");
		NameSyntax constraintsNode = node.Operand("CONSTRAINTS");
		if (paramsNode != null)
		{
			for (int i = 0; i < paramsNode.OperandCount; i++)
			{
				NameSyntax paramNode = paramsNode.Operand(i);
				MethodName name = new MethodName(paramNode.LastChunk.Consume(source));
				int variance = (paramNode.Operand("OUT") != null) ? (-1) : ((paramNode.Operand("IN") != null) ? 1 : 0);
				bool isClass = false;
				bool isStruct = false;
				bool isNew = false;
				IIndexedList<ValueTypeNode> constraints = null;
				if (constraintsNode != null)
				{
					for (int j = 0; j < constraintsNode.OperandCount; j++)
					{
						NameSyntax constraintNode = constraintsNode.Operand(j);
						// Only the first clause whose leading name matches this parameter is read,
						// because of the break below; a later clause for the same name is ignored.
						// Items start at index 1: class, struct and new set flags, and any other
						// item is collected as a type constraint.
						if (!(constraintNode.Chunk.Consume(source) != name.DisplayText))
						{
							for (int k = 1; k < constraintNode.OperandCount; k++)
							{
								NameSyntax item = constraintNode.Operand(k);
								if (item.RuleName == "CLASS")
								{
									isClass = true;
								}
								else if (item.RuleName == "STRUCT")
								{
									isStruct = true;
								}
								else if (item.RuleName == "NEW")
								{
									isNew = true;
								}
								else
								{
									// The constraint list is created only when a type item is
									// found, so a parameter with only class, struct or new
									// constraints, or with none, gets null.
									if (constraints == null)
									{
										constraints = new ArrayList<ValueTypeNode>(12);
									}
									constraints.Add((ValueTypeNode)item.Consume(source, settings));
								}
							}
							break;
						}
					}
				}
				TypeParameterConstraint typeParam = new TypeParameterConstraint(name, variance, isClass, isStruct, isNew, constraints);
				typeParam.SetLocation(paramNode.Location);
				typeParams.Add(typeParam);
			}
		}
		return typeParams;
	}

	private static object Consume_TYPE_SIMPLE(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		return PredefinedType.FromKeyword(node.Consume(source));
	}

	/// <summary>
	/// A third operand gives the initial value; with two operands the variable has no initializer.
	/// Parameters, for loops, foreach and plain variable statements all reuse this shape.
	/// </summary>
	private static object Consume_VAR(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		TypeSymbol declType = (TypeSymbol)node.Chunk.Consume(source, settings);
		MethodName name = new MethodName(node.ChunkB.Consume(source));
		Expression value;
		if (node.OperandCount == 3)
		{
			value = (Expression)node.ChunkC.Consume(source, settings);
		}
		else
		{
			value = null;
		}
		return new ConstantSymbol(name, declType, value);
	}

	/// <summary>
	/// Joins the operand texts with '\n' and parses the result with the separate DocComment
	/// grammar, starting from its start symbol, inside a context built from the current settings.
	/// The finally block disposes the context even when that parse throws.
	/// </summary>
	private static object Consume_XMLDOC(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		CharArrayBuilder text = new CharArrayBuilder(256);
		ParserContext context;
		for (int i = 0; i < node.OperandCount; i++)
		{
			if (i > 0)
			{
				text.Append('\n', 1);
			}
			text.Append(node.Operand(i).Consume(source));
		}
		context = ParserContext.Create(settings);
		try
		{
			global::Grammar grammar = DocComment.Grammar.GetInstance();
			return (DocComment)ParserExtensions.ParseToObjectWithContext(grammar.GetStartSymbol(), context.WithSource(grammar, TokenReader.FromString(text.ToString())));
		}
		finally
		{
			context.Dispose();
		}
	}

	/// <summary>
	/// Created lazily through CreateGrammar. Both LoadFile and the static Grammar member reach the
	/// rule table through this one instance.
	/// </summary>
	internal static readonly SingletonBase<Grammar> Grammar = new FactorySingleton<Grammar>(new FactoryMethod<Grammar>(CodeUnit.CreateGrammar));
}
