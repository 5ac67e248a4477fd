/// <summary>Represents a complete XML documentation comment.</summary>
internal sealed class DocComment : SymbolNode {
	/// <summary>
	/// Fields are set once in the constructor; each single child is stored as returned by
	/// SymbolFinder.SubstituteIn and each list as returned by SubstituteAll, with this comment
	/// passed as the second argument.
	/// </summary>
	private readonly IIndexedList<ExceptionNode>	exceptions;
	private readonly IIndexedList<ParamNode>	parameters;
	private readonly DocBlockContent	remarks;
	private readonly IIndexedList<SeeAlsoNode>	seeAlso;
	private readonly DocBlockContent	summary;
	private readonly IIndexedList<TypeParamNode>	typeParameters;
	private readonly ValueNode	valueNode;

	/// <summary>Gets the <c>exception</c> entries of this comment.</summary>
	[Indexed]
	public IReadOnlyList<ExceptionNode> Exceptions {
		get {
			return exceptions;
			}
		}

	/// <summary>Gets the <c>param</c> entries of this comment.</summary>
	[Indexed]
	public IReadOnlyList<ParamNode> Parameters {
		get {
			return parameters;
			}
		}

	/// <summary>Gets the optional <c>remarks</c> block of this comment.</summary>
	[Indexed]
	public DocBlockContent Remarks {
		get {
			return remarks;
			}
		}

	/// <summary>Gets the <c>seealso</c> entries of this comment.</summary>
	[Indexed]
	public IReadOnlyList<SeeAlsoNode> SeeAlsoList {
		get {
			return seeAlso;
			}
		}

	/// <summary>Gets the <c>summary</c> block of this comment.</summary>
	[Indexed]
	public DocBlockContent Summary {
		get {
			return summary;
			}
		}

	/// <summary>Gets the <c>typeparam</c> entries of this comment.</summary>
	[Indexed]
	public IReadOnlyList<TypeParamNode> TypeParameters {
		get {
			return typeParameters;
			}
		}

	/// <summary>Gets the optional <c>returns</c> or <c>value</c> entry of this comment.</summary>
	[Indexed]
	public ValueNode Value {
		get {
			return valueNode;
			}
		}

	/// <summary>Constructs a new instance of this class.</summary>
	public DocComment(	DocBlockContent				summary,
				DocBlockContent				remarks			= null,
				ISequence<TypeParamNode>		typeParameters		= null,
				ISequence<ParamNode>			parameters		= null,
				ValueNode				valueNode		= null,
				ISequence<ExceptionNode>		exceptions		= null,
				ISequence<SeeAlsoNode>			seeAlso			= null
				) : base() {
		// Summary and remarks go through the same call; BuildDocComment always supplies a summary,
		// while remarks stays null when the source has no REMARKS part, and Emit checks for that.
		this.summary = SymbolFinder<DocBlockContent>.SubstituteIn( summary, this );
		this.remarks = SymbolFinder<DocBlockContent>.SubstituteIn( remarks, this );

		// BuildDocComment passes null for every absent list, yet ApplyRules and Emit read Length
		// on these fields with no null check, so they rely on SubstituteAll returning a list for a
		// null sequence.
		this.typeParameters = SymbolFinder<TypeParamNode>.SubstituteAll( typeParameters, this );
		this.parameters = SymbolFinder<ParamNode>.SubstituteAll( parameters, this );

		this.valueNode = SymbolFinder<ValueNode>.SubstituteIn( valueNode, this );

		this.exceptions = SymbolFinder<ExceptionNode>.SubstituteAll( exceptions, this );
		this.seeAlso = SymbolFinder<SeeAlsoNode>.SubstituteAll( seeAlso, this );
		}

	/// <summary>Executes the specified visitor on this syntax node.</summary>
	public override void Accept( IVisitor visitor, object state = null ) {
		visitor.Visit( this, state );
		}

	/// <summary>Clones this instance.</summary>
	public override SymbolNode Clone() {
		// The clone reuses the same child nodes and sequences; the new instance runs them through
		// SymbolFinder again with itself as the second argument.
		return new DocComment( summary,
					remarks,
					typeParameters,
					parameters,
					valueNode,
					exceptions,
					seeAlso
					);
		}

	/// <summary>Applies the checking rules to this instance and its descendants.</summary>
	public override void ApplyRules( ErrorCollector errors ) {
		// The parts are selected in alphabetical order of their names, not in the order Emit
		// writes them; list parts are opened with a null node and closed with Leave, while single
		// parts are passed directly to SelectPart.
		base.ApplyRules( errors );

		errors.SelectPart( "Exceptions", null);
		for ( int i = 0; i < exceptions.Length; i++ ) {
			ExceptionNode exception = exceptions.GetAt( i );
			// Exceptions are keyed by their cref text and parameters and type parameters by their
			// names, while see-also entries, which have no name, are keyed by their position.
			errors.SelectItem( exception.Cref.ToString(), exception );
			}
		errors.Leave();

		errors.SelectPart( "Parameters", null);
		for ( int i = 0; i < parameters.Length; i++ ) {
			ParamNode parameter = parameters.GetAt( i );
			errors.SelectItem( parameter.Name.ToString(), parameter );
			}
		errors.Leave();

		errors.SelectPart( "Remarks", remarks );

		errors.SelectPart( "SeeAlso", null);
		for ( int i = 0; i < seeAlso.Length; i++ ) {
			errors.SelectItem( i, seeAlso.GetAt( i ) );
			}
		errors.Leave();

		errors.SelectPart( "Summary", summary );

		errors.SelectPart( "TypeParameters", null);
		for ( int i = 0; i < typeParameters.Length; i++ ) {
			TypeParamNode typeParameter = typeParameters.GetAt( i );
			errors.SelectItem( typeParameter.Name.ToString(), typeParameter );
			}
		errors.Leave();

		errors.SelectPart( "Value", valueNode );
		}

	/// <summary>Renders this instance using the specified writer.</summary>
	public override void Emit( CodeWriter writer, ScopedSettings settings ) {
		// The verbatim section opened here is closed by EndVerbatim at the end of this method; the
		// summary element is always written, even when its block has no paragraphs.
		writer.BeginVerbatim( true );
		writer.OpenElement( "summary" ).NewLine( 1 ).Indent( 1 );
		summary.Emit( writer, settings );
		writer.EnsureNewLine().Unindent( 1 ).Close();

		if ( remarks != null ) {
			writer.NewLine( 1 ).OpenElement( "remarks" ).NewLine( 1 ).Indent( 1 );
			remarks.Emit( writer, settings );
			writer.EnsureNewLine().Unindent( 1 ).Close();
			}

		// Output order is fixed: summary, remarks, type parameters, parameters, the returns or
		// value entry, exceptions, then see-also entries; the child nodes write their own
		// elements.
		for ( int i = 0; i < typeParameters.Length; i++ ) {
			typeParameters.GetAt( i ).Emit( writer, settings );
			}

		for ( int i = 0; i < parameters.Length; i++ ) {
			parameters.GetAt( i ).Emit( writer, settings );
			}

		if ( valueNode != null ) {
			valueNode.Emit( writer, settings );
			}

		for ( int i = 0; i < exceptions.Length; i++ ) {
			exceptions.GetAt( i ).Emit( writer, settings );
			}

		for ( int i = 0; i < seeAlso.Length; i++ ) {
			seeAlso.GetAt( i ).Emit( writer, settings );
			}

		writer.EndVerbatim();
		}

	/// <summary>Checks the content of this instance.</summary>
	protected override bool ResolveSelf() {
		// The non-short-circuit & makes every group resolve even after an earlier one fails, so
		// every child gets its resolution pass and the result is true only if all succeed.
		return	ChildrenCheck<ExceptionNode>.AllResolved( exceptions )		&
				ChildrenCheck<ParamNode>.AllResolved( parameters )		&
				ExpressionHelper.Resolve( remarks, summary, valueNode )	&
				ChildrenCheck<SeeAlsoNode>.AllResolved( seeAlso )		&
				ChildrenCheck<TypeParamNode>.AllResolved( typeParameters );
		}

	/// <summary>
	/// Only PARA children become paragraphs; other children, such as the name of a param or
	/// exception or a contract, are skipped, so callers can pass the whole entry syntax. The
	/// capacity of 12 is only an initial size.
	/// </summary>
	private static object BuildBlock( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		IIndexedList<ParaNode> paragraphs = new ArrayList<ParaNode>( 12 );
		for ( int i = 0; i < syntax.ChildCount; i++ ) {
			NameSyntax child = syntax.GetChild( i );
			if ( child.Kind == "PARA" ) {
				paragraphs.Add( (ParaNode)child.Evaluate( source, settings ) );
				}
			}
		return new DocBlockContent( paragraphs );
		}

	private static object BuildBreak( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		// Every BR returns the shared WhitespaceNode, which is why that type's Clone returns
		// itself.
		return WhitespaceNode.Instance;
		}

	private static object BuildCode( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		BlockKind kind;
		int start;
		// A leading WS child sets the leading-space flag and is left out of the text, which then
		// starts at the second child; in either case the text runs to the end of the last child.
		if ( syntax.Head.Kind == "WS" ) {
			kind = BlockKind.LeadingSpace;
			start = syntax.Second.Range.Start;
			}
		else {
			kind = default( BlockKind );
			start = syntax.Head.Range.Start;
			}
		// The two true arguments ask TextNode2 to apply EscapeRaw to the text and to render it
		// inside a c element.
		return new TextNode2( TextRangeExtensions.GetTextRange( source, start, syntax.Tail.Range.End ), true, true, kind );
		}

	private static object BuildCodeBlock( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		IIndexedList<string> lines = new ArrayList<string>( 12 );
		CharArrayBuilder text;
		// The common indent is the smallest Start among results that are not empty; lines with an
		// empty result do not lower it.
		int indent = int.MaxValue;
		for ( int i = 0; i < syntax.ChildCount; i++ ) {
			string line;
			lines.Add( line = syntax.GetChild( i ).GetText( source ) );
			Point position = StringUtil.kod( line, -1 );
			if ( !position.IsEmpty ) {
				indent = MathUtil.Min( indent, position.Start );
				}
			}
		text = new CharArrayBuilder( 32 );
		// Each line loses its first indent characters and lines are joined with newlines; lines no
		// longer than the indent come out empty. If the starts were 4 and 6, "    a" and "      b"
		// give "a\n  b". If no line lowered the indent, it stays int.MaxValue and the text holds
		// only newlines.
		for ( int i = 0; i < lines.Length; i++ ) {
			if ( i > 0 ) {
				text.Append( '\n', 1 );
				}
			string line = lines.GetAt( i );
			if ( line.Length > indent ) {
				text.Append( line.Substring( indent ) );
				}
			}
		return new CodeBlockNode( DocCommentParser.FromText( text.ToString() ) );
		}

	private static object BuildException( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		// The cref is built from the first child; BuildBlock then collects only the PARA children
		// as the description.
		QualifiedName cref = new QualifiedName( source, syntax.Head );
		DocBlockContent content = (DocBlockContent)BuildBlock( source, syntax, settings );
		return new ExceptionNode( cref, content );
		}

	private static object BuildList( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		IIndexedList<DocBlockContent> items = new ArrayList<DocBlockContent>( 12 );
		bool isNumbered;
		// The loop starts at 1 because the first child only marks the list type, NUMBER giving a
		// numbered list and any other kind a bullet list. Each remaining child is a LIST-ITEM,
		// which the grammar builds with BuildBlock, matching the cast here.
		for ( int i = 1; i < syntax.ChildCount; i++ ) {
			items.Add( (DocBlockContent)syntax.GetChild( i ).Evaluate( source, settings ) );
			}
		isNumbered = syntax.Head.Kind == "NUMBER";
		return new ListNode( items, isNumbered );
		}

	private static object BuildPara( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		IIndexedList<InlineNode2> nodes = new ArrayList<InlineNode2>( 12 );
		for ( int i = 0; i < syntax.ChildCount; i++ ) {
			// Every child is cast to InlineNode2, so any kind that appears inside PARA must be
			// registered with a builder that returns an inline node.
			nodes.Add( (InlineNode2)syntax.GetChild( i ).Evaluate( source, settings ) );
			}
		return new ParaNode( nodes );
		}

	private static object BuildParam( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		MethodName name = new MethodName( syntax.Head.GetText( source ) );
		DocBlockContent content;
		ContractExpression contract;
		// A second child that is not PARA is taken as a contract: its text is wrapped in square
		// brackets and parsed on its own with the contract grammar.
		if ( syntax.Second.Kind != "PARA" ) {
			ParserContext context = ParserContext.FromSettings( settings );
			try {
				Grammar grammar = ContractExpression.Parser.GetInstance();
				contract = (ContractExpression)ParserExtensions.ParseToObjectWithContext( grammar.GetStartSymbol(),
								context.Reset( grammar, TokenReader.FromString(TextBuilder.ConcatThree("[", syntax.Second.GetText(source), "]"))) );
				}
			finally {
				// The context is disposed in the finally block, so it is released even when
				// parsing throws.
				context.Dispose();
				}
			}
		else {
			contract = null;
			}
		content = (DocBlockContent)BuildBlock( source, syntax, settings );
		return new ParamNode( name, content, contract );
		}

	private static object BuildParamRef( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		// The name comes from the last child, and a leading WS child sets the leading-space flag;
		// BuildTypeParamRef differs only by passing true for the type-parameter flag.
		return new ParamRefNode( new MethodName( syntax.Tail.GetText( source ) ),
					false,
					syntax.Head.Kind == "WS" ? BlockKind.LeadingSpace : default( BlockKind ) );
		}

	private static object BuildRef( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		QualifiedName member = new QualifiedName( source, syntax.Head );
		NameSyntax part = syntax.Operand( "REF-ARGUMENTS" );
		// Index starts as the number of REF-ARGUMENTS children, or 0 without that part; a later
		// REF-MEMBER part negates it, so two arguments followed by a member give -2.
		int index = part == null ? 0 : part.ChildCount;
		IIndexedList<TypeSymbol> signature;
		if ( ( part = syntax.Operand( "REF-SIGNATURE" ) ) != null ) {
			signature = new ArrayList<TypeSymbol>( 12 );
			for ( int i = 0; i < part.ChildCount; i++ ) {
				signature.Add( (TypeSymbol)part.GetChild( i ).Evaluate( source, settings ) );
				}
			}
		else {
			// A null signature makes MemberRefNode record that it has no signature, which differs
			// from an empty REF-SIGNATURE part.
			signature = null;
			}
		if ( ( part = syntax.Operand( "REF-MEMBER" ) ) != null ) {
			index *= -1;
			// The member name is appended to the qualified name built from the first child.
			member = member.AppendPart( new MethodName( part.GetText( source ) ) );
			}
		return new MemberRefNode( member, index, signature );
		}

	private static object BuildSee( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		// The last child must evaluate to a MemberRefNode, so the grammar has to build it through
		// the REF rule; a leading WS child sets the leading-space flag.
		return new SeeNode( (MemberRefNode)syntax.Tail.Evaluate( source, settings ),
					syntax.Head.Kind == "WS" ? BlockKind.LeadingSpace : default( BlockKind ) );
		}

	private static object BuildSeeAlso( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		return new SeeAlsoNode( (MemberRefNode)syntax.Head.Evaluate( source, settings ) );
		}

	private static object BuildText( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		return new TextNode2( syntax.GetText( source ), true, false, default( BlockKind ) );
		}

	private static object BuildTypeParam( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		MethodName name = new MethodName( syntax.Head.GetText( source ) );
		DocBlockContent content = (DocBlockContent)BuildBlock( source, syntax, settings );
		return new TypeParamNode( name, content );
		}

	private static object BuildTypeParamRef( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		return new ParamRefNode( new MethodName( syntax.Tail.GetText( source ) ),
					true,
					syntax.Head.Kind == "WS" ? BlockKind.LeadingSpace : default( BlockKind ) );
		}

	private static object BuildDocComment( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		// The summary is assumed to exist; if the SUMMARY part were missing, BuildBlock would be
		// given null.
		DocBlockContent summary = (DocBlockContent)BuildBlock( source, syntax.Operand( "SUMMARY" ), settings );
		NameSyntax remarksSyntax = syntax.Operand( "REMARKS" );
		DocBlockContent remarks = (DocBlockContent)( remarksSyntax == null ? null : BuildBlock( source, remarksSyntax, settings ) );

		IIndexedList<TypeParamNode> typeParameters;
		// For each repeated entry kind, Operand only tests whether one exists; all direct children
		// are then scanned so that every entry of that kind is kept in source order.
		if ( syntax.Operand( "TYPE-PARAM" ) != null ) {
			typeParameters = new ArrayList<TypeParamNode>( 12 );
			for ( int i = 0; i < syntax.ChildCount; i++ ) {
				NameSyntax child = syntax.GetChild( i );
				if ( child.Kind == "TYPE-PARAM" ) {
					typeParameters.Add( (TypeParamNode)child.Evaluate( source, settings ) );
					}
				}
			}
		else {
			typeParameters = null;
			}

		IIndexedList<ParamNode> parameters;
		if ( syntax.Operand( "PARAM" ) != null ) {
			parameters = new ArrayList<ParamNode>( 12 );
			for ( int i = 0; i < syntax.ChildCount; i++ ) {
				NameSyntax child = syntax.GetChild( i );
				if ( child.Kind == "PARAM" ) {
					parameters.Add( (ParamNode)child.Evaluate( source, settings ) );
					}
				}
			}
		else {
			parameters = null;
			}

		ValueNode valueNode;
		NameSyntax valueSyntax;
		// RETURNS is looked up first, so if both parts are present the VALUE part is ignored; the
		// kind that matched decides whether the node writes a returns or value element.
		if ( ( valueSyntax = syntax.Operand( "RETURNS" ) ) != null || ( valueSyntax = syntax.Operand( "VALUE" ) ) != null ) {
			DocBlockContent content = (DocBlockContent)BuildBlock( source, valueSyntax, settings );
			ContractExpression contract;
			if ( valueSyntax.Head.Kind != "PARA" ) {
				// Unlike BuildParam, the contract here is not parsed again from text: the first
				// child is evaluated through the grammar's imported contract rule.
				contract = (ContractExpression)valueSyntax.Head.Evaluate( source, settings );
				}
			else {
				contract = null;
				}
			valueNode = new ValueNode( content, valueSyntax.Kind == "RETURNS", contract );
			}
		else {
			valueNode = null;
			}

		IIndexedList<ExceptionNode> exceptions;
		if ( syntax.Operand( "EXCEPTION" ) != null ) {
			exceptions = new ArrayList<ExceptionNode>( 12 );
			for ( int i = 0; i < syntax.ChildCount; i++ ) {
				NameSyntax child = syntax.GetChild( i );
				if ( child.Kind == "EXCEPTION" ) {
					exceptions.Add( (ExceptionNode)child.Evaluate( source, settings ) );
					}
				}
			}
		else {
			exceptions = null;
			}

		IIndexedList<SeeAlsoNode> seeAlso;
		if ( syntax.Operand( "SEE-ALSO" ) != null ) {
			seeAlso = new ArrayList<SeeAlsoNode>( 12 );
			for ( int i = 0; i < syntax.ChildCount; i++ ) {
				NameSyntax child = syntax.GetChild( i );
				if ( child.Kind == "SEE-ALSO" ) {
					seeAlso.Add( (SeeAlsoNode)child.Evaluate( source, settings ) );
					}
				}
			}
		else {
			seeAlso = null;
			}

		return new DocComment( summary, remarks, typeParameters, parameters, valueNode, exceptions, seeAlso );
		}

	/// <summary>Creates the grammar for this type.</summary>
	[Configure]
	private static Grammar CreateGrammar() {
		// The rules imported from the other grammars let REF signatures, names and contracts
		// inside the comment be parsed directly; each node kind is then mapped to the builder that
		// creates its node.
		return global::Grammar.Create( 148 )
			.SetStartSymbol( "root" )
			.AddRule( CodeUnit.Grammar.GetInstance().FindRule( "type" ) )
			.AddRule( CodeUnit.Grammar.GetInstance().FindRule( "name" ) )
			.AddRule( ContractExpression.Parser.GetInstance().FindRule( "contract" ) )
			.Add( "BR", new PsiCreator( BuildBreak ) )
			.Add( "C", new PsiCreator( BuildCode ) )
			.Add( "CODE", new PsiCreator( BuildCodeBlock ) )
			.Add( "EXCEPTION", new PsiCreator( BuildException ) )
			.Add( "LIST", new PsiCreator( BuildList ) )
			.Add( "LIST-ITEM", new PsiCreator( BuildBlock ) )
			.Add( "PARA", new PsiCreator( BuildPara ) )
			.Add( "PARAM", new PsiCreator( BuildParam ) )
			.Add( "PARAM-REF", new PsiCreator( BuildParamRef ) )
			.Add( "REF", new PsiCreator( BuildRef ) )
			.Add( "SEE", new PsiCreator( BuildSee ) )
			.Add( "SEE-ALSO", new PsiCreator( BuildSeeAlso ) )
			.Add( "TEXT", new PsiCreator( BuildText ) )
			.Add( "TYPE-PARAM", new PsiCreator( BuildTypeParam ) )
			.Add( "TYPE-PARAM-REF", new PsiCreator( BuildTypeParamRef ) )
			.Add( "XMLDOC", new PsiCreator( BuildDocComment ) )
			.Complete(null);
		}

	/// <summary>
	/// The grammar is created by CreateGrammar through a factory singleton; BuildParam takes the
	/// separate contract grammar from ContractExpression.Parser instead.
	/// </summary>
	internal static readonly SingletonBase<Grammar> Grammar = new FactorySingleton<Grammar>( new FactoryMethod<Grammar>( CreateGrammar ) );
	}
