/*
 * Parses configuration script text into declarations, then checks and writes them back out. Load
 * puts the path and domain into a settings context and runs the shared "config" grammar over the
 * source. The grammar sends each syntax node to the Consume_ handler registered in
 * CreateConfigGrammar. Consume_CONFIG creates the instance and stores it, with its resolver, in
 * the settings, so that the SCRIPT, USING, FUNCTION and VARIABLE handlers add to it. Expression
 * handlers pass an expected type and a resolver down through settings in ResetScope/Pop pairs;
 * this lets identifiers become enum members and untyped object literals pick a class. Validate
 * later evaluates each non-indexed declaration and checks its constraint.
 */
using System;

/// <summary>
/// Holds one parsed script: all declarations in scope, the subset not marked intern in parse order,
/// the using names, and the errors found while parsing.
/// </summary>
internal sealed class NameNormalizer : SyntaxNode
{
	private readonly FilePath basePath;

	/// <summary>
	/// Passed to the scope at construction; Load puts it in the settings under "domain" so that
	/// Consume_CONFIG can read it back.
	/// </summary>
	private readonly FieldSet domain;

	/// <summary>
	/// Errors found while parsing, such as duplicate member names from MakeUniqueName; Validate
	/// copies them into the collector before anything else.
	/// </summary>
	private readonly IIndexedList<Diagnostic2> diagnostics;

	/// <summary>
	/// Assigned by Load after the tree is consumed, not by the constructor; Validate hands it to
	/// collector.Begin.
	/// </summary>
	private SourceText source;

	/// <summary>
	/// Text of the script statement, set by Consume_SCRIPT; it stays null when the source has none,
	/// and WriteTo then writes no header.
	/// </summary>
	private string script;

	/// <summary>
	/// Declarations without the intern modifier; GetFunctions and FindMember search only this list
	/// unless all is true.
	/// </summary>
	private readonly IIndexedList<VariableDeclaration> publicDeclarations;

	/// <summary>
	/// Holds every declaration by index and by name, together with the value and function tables
	/// used by Validate and ImplementFunction.
	/// </summary>
	private readonly ConfigScope scope;

	/// <summary>
	/// Resolver over scope that the parse handlers use for identifiers and calls, and as the parent
	/// of parameter and constraint scopes.
	/// </summary>
	internal readonly IResolver environment;

	internal readonly IIndexedList<string> usings;

	public string Script
	{
		get
		{
			return script;
		}
	}

	/// <summary>
	/// Returns the scope itself rather than the proxy held in environment.
	/// </summary>
	public IResolver Symbols
	{
		get
		{
			return scope;
		}
	}

	[Factory]
	public static NameNormalizer Load(SourceText source, FilePath path = null, FieldSet domain = null)
	{
		// These settings carry path, domain, current script, resolver and expected type to every
		// Consume_ handler during the walk.
		ScopedSettings settings = new ScopedSettings();
		if (path != null)
		{
			// Without a path, Consume_EXPR_LITERAL_PATH resolves relative path literals against
			// the current directory.
			ConfigContextExtensions.SetPath(settings, path);
		}
		if (domain != null)
		{
			settings.Set("domain", domain);
		}
		// ParseToTree builds the syntax tree from the "config" rule and Consume walks it; the root
		// node is handled by Consume_CONFIG, which returns the new instance that is cast here.
		NameNormalizer result = (NameNormalizer)ParserExtensions.ParseToTree(ConfigGrammar.GetInstance().GetRule("config"), source).Consume(source, settings);
		// Consume_CONFIG builds the instance without the source, so it is attached only after the
		// walk finishes.
		result.source = source;
		return result;
	}

	[Factory]
	public static NameNormalizer LoadText(string text, FilePath path = null, FieldSet domain = null)
	{
		return Load(TokenReader.FromString(text), path, domain);
	}

	[Factory]
	public static NameNormalizer LoadBuiltIns()
	{
		try
		{
			// The embedded script declares built-in functions. Those with an expression body, such
			// as number_abs or number_clamp, need no native code. Those that end in a type and a
			// semicolon get the Implement_ methods bound below.
			NameNormalizer builtIns = LoadText(CharCategories.Normalize("script Tinman;\n\n` Returns true if none of the given values are false.\nbool_all(b : bool[]) : bool;\n\n` Returns true if one or more of the given values are true.\nbool_any(b : bool[]) : bool;\n\n` Returns the absolute value of the given number.\nnumber_abs(\n  ` The input number.\n  n : number) = n < 0 ? -n : n;\n\n` Returns the smallest integer that is greater than or equal to the given number value.\nnumber_ceiling(\n  ` The input number.\n  n : number) : number;\n\n` Clamps the given number value.\nnumber_clamp(\n  ` The input number.\n  n : number, \n  ` The minimum number to clamp to.\n  min : number, \n  ` The maximum number to clamp to.\n  max : number) = n < min ? min : n > max ? max : n;\n\n` Returns the largest integer that is less than or equal to the given number value.\nnumber_floor(\n  ` The input number.\n  n : number) : number;\n\n` Returns the minimum number value.\nnumber_min(\n  ` First input number.\n  a : number, \n  ` Second input number.\n  b : number) = a < b ? a : b;\n\n` Returns the maximum number value.\nnumber_max(\n  ` First input number.\n  a : number, \n  ` Second input number.\n  b : number) = a > b ? a : b;\n\n` Converts the given string into a number, if possible. Returns the given default value on failure.\nnumber_parse(str : string, default : number = 0) : number;\n\n` Rounds the given number value to the nearest integer.\nnumber_round(\n  ` The input number\n  n : number) : number;\n\n` Tries to find the given substring in the specified string value and returns the zero-based string\n` offset or -1 if not found.\nstring_find(\n  ` The input string.\n  str : string, \n  ` The substring to find.\n  find : string, \n  ` Find last occurrence, instead of first?\n  last : bool = false) : number { # >= -1 };\n\n` Returns the length of the given string. If null, zero is returned.\nstring_length(\n  ` The input string.\n  str : string) : number { # >= 0 };\n\n` Returns a part of the given string. The start offset (either first or second) is inclusive, the\n` end offset is exclusive.\nstring_part(\n  ` The input string\n  str : string { # != null }, \n  ` First offset from start (if positive) or length (if negative) of string.\n  a : number { number_abs(#) <= string_length(str) }, \n  ` Second offset from start (if positive) or length (if negative) of string.\n  b : number { number_abs(#) <= string_length(str) }) : string { # != null };\n\n` Uses the given grammar to split the specified string into tokens.\n` \n` These default grammar rules can be used:\n` \n` id   := let | (let | dec)* ;\n` int  := sgn? dec+ ;\n` intx := ('#' | '0'? @'x')? hex+ ;\n` num  := sgn? (dec+ ('.' dec*)? | '.' dec+) (@'E' sgn? dec+)? ;\n` \n` hex  := dec | 'a'..'z' | 'A'..'Z' ;\n` let  := 'a'..'z' | 'A'..'Z' | '_' ;\n` sgn  := '-' | '+' ;\n` \n` dec  := '0'..'9' ;\n` \n` The input string is parsed using the grammar. Then, the leaf nodes of the resulting abstract\n` syntax tree are extracted and sorted ascending by their name, as given in the grammar. Finally,\n` the input substrings for each leaf node are returned as a string array.\nstring_split(\n  ` The input string format.\n  grammar : string { # != null }, \n  ` The input string\n  input : string { # != null }) : string[];\n\n` Checks if the given file resp. directory exists.\npath_exists(\n  ` The file path to check.\n  path : path, \n  ` Check if path points to an existing file (true) or an existing directory (false)?\n  file : bool = true) : bool;\n\n` Finds zero or one files in the given directory, matchting the specified wildcard pattern.\npath_find_file(dir : path, pattern : string = null) : path;\n\n` Finds zero or more files in the given directory, matchting the specified wildcard pattern.\npath_find_files(dir : path, pattern : string = null) : path[] { # != null };\n\n` Finds zero or one directories in the given directory, matchting the specified wildcard pattern.\npath_find_directory(dir : path, pattern : string = null) : path;\n\n` Finds zero or more directories in the given directory, matchting the specified wildcard pattern.\npath_find_directories(dir : path, pattern : string = null) : path[] { # != null };\n\n` Converts the given string into a path, if possible. Returns the given default value on failure.\npath_parse(str : string, default : path = null) : path;", FormatOptions.LineBreaks), null, null);
			// ImplementFunction throws on a missing name or a name that already has a body; the
			// script is fixed, so such a failure is reported as impossible instead of being passed
			// on.
			try
			{
				builtIns.ImplementFunction("bool_all", new Producer(Implement_bool_all));
				builtIns.ImplementFunction("bool_any", new Producer(Implement_bool_any));
				builtIns.ImplementFunction("number_ceiling", new Producer(Implement_number_ceiling));
				builtIns.ImplementFunction("number_floor", new Producer(Implement_number_floor));
				builtIns.ImplementFunction("number_parse", new Producer(Implement_number_parse));
				builtIns.ImplementFunction("number_round", new Producer(Implement_number_round));
				builtIns.ImplementFunction("string_find", new Producer(Implement_string_find));
				builtIns.ImplementFunction("string_length", new Producer(Implement_string_length));
				builtIns.ImplementFunction("string_part", new Producer(Implement_string_part));
				builtIns.ImplementFunction("string_split", new Producer(Implement_string_split));
				builtIns.ImplementFunction("path_exists", new Producer(Implement_path_exists));
				// All four path_find_ names share one implementation, which chooses its behaviour
				// from function.Name.
				builtIns.ImplementFunction("path_find_file", new Producer(Implement_path_find));
				builtIns.ImplementFunction("path_find_files", new Producer(Implement_path_find));
				builtIns.ImplementFunction("path_find_directory", new Producer(Implement_path_find));
				builtIns.ImplementFunction("path_find_directories", new Producer(Implement_path_find));
				builtIns.ImplementFunction("path_parse", new Producer(Implement_path_parse));
			}
			catch (ConfigException exception)
			{
				TinmanException.ReportImpossible("ConfigScript.Tinman", exception);
			}
			// Runs after the inner catch, so the built-ins are registered even if binding a native
			// function failed.
			ModelLoader.Register(builtIns, "ConfigScript.Tinman", null, null, null);
			return builtIns;
		}
		catch (ParseException exception2)
		{
			// A parse failure of the embedded script is reported and the method returns null
			// instead of a script.
			TinmanException.ReportImpossible("ConfigScript.Tinman", exception2);
			return null;
		}
	}

	[HotPath]
	public static string ToIdentifier(string value)
	{
		if (StringUtil.IsEmpty(value))
		{
			return "_";
		}
		Grammar grammar = ConfigGrammar.GetInstance();
		GrammarSymbol start = grammar.GetSymbol("identifier-start");
		GrammarSymbol part = grammar.GetSymbol("identifier-char");
		if (((GrammarRule)start).MatchesChar(value[0]))
		{
			return TextBuilder.CreateEncoder("#@").Arg(value[0], 1).LastArg(ParserExtensions.ToIdentifier(part, value.Substring(1), '_', true), null);
		}
		if (((GrammarRule)part).MatchesChar(value[0]))
		{
			return TextBuilder.Concat("_", ParserExtensions.ToIdentifier(part, value, '_', true));
		}
		// Reached only when the first character matched neither rule, so the conditional picks '_'
		// and the rest of the string is converted as before.
		return TextBuilder.CreateEncoder("#@").Arg(((GrammarRule)start).MatchesChar(value[0]) ? value[0] : '_', 1).LastArg(ParserExtensions.ToIdentifier(part, value.Substring(1), '_', true), null);
	}

	public override void CollectNodes(Point range, IMatchTest<ConfigNode> nodes)
	{
		// The base nodes come first, then each declaration's nodes in declaration order.
		base.CollectNodes(range, nodes);
		for (int i = 0; i < scope.Declarations.Length; i++)
		{
			scope.Declarations.GetAt(i).CollectNodes(range, nodes);
		}
	}

	public IReadOnlyList<VariableDeclaration> GetFunctions(bool all = false)
	{
		if (!all)
		{
			return publicDeclarations;
		}
		return scope.Declarations;
	}

	public void ImplementFunction(string name, Producer producer)
	{
		VariableDeclaration declaration = FindMember(name, true);
		if (declaration == null || !declaration.IsIndexed)
		{
			throw ConfigException.UnresolvedIdentifier("ConfigScript.ImplementFunction", name);
		}
		if (declaration.Initializer != null)
		{
			throw ConfigException.FunctionAlreadyImplemented("ConfigScript.ImplementFunction", name);
		}
		if (producer == null)
		{
			scope.Functions.Remove(name, null);
			return;
		}
		scope.Functions.SetValue(name, producer);
	}

	[HotPath]
	public VariableDeclaration GetMember(string name, bool all = false)
	{
		VariableDeclaration declaration = FindMember(name, all);
		if (declaration == null)
		{
			throw ConfigException.UnresolvedIdentifier("ConfigScript.Member", name);
		}
		return declaration;
	}

	[HotPath]
	public VariableDeclaration FindMember(string name, bool all = false)
	{
		IReadOnlyList<VariableDeclaration> declarations = GetFunctions(all);
		for (int i = 0; i < declarations.Length; i++)
		{
			VariableDeclaration declaration = declarations.GetAt(i);
			if (declaration.Name == name)
			{
				return declaration;
			}
		}
		return null;
	}

	public override void Validate(ErrorCollector collector)
	{
		collector.Begin(source);
		try
		{
			collector.AddRange(diagnostics);
			// Snapshot taken after the parse errors were added, so those errors do not block the
			// evaluation pass; only messages from Describe do.
			int count = collector.Count;
			for (int i = 0; i < scope.Declarations.Length; i++)
			{
				collector.Describe(scope.Declarations.GetAt(i).Name, scope.Declarations.GetAt(i));
			}
			// Values are evaluated only when describing the declarations added no messages.
			if (collector.Count == count)
			{
				for (int j = 0; j < scope.Declarations.Length; j++)
				{
					VariableDeclaration declaration = scope.Declarations.GetAt(j);
					// Declarations with IsIndexed set, that is functions, have no single value to
					// check.
					if (declaration.IsIndexed)
					{
						continue;
					}
					ConfigValue value;
					bool evaluated;
					try
					{
						// A value already assigned in the values table takes priority over the
						// initializer; a lookup error is recorded against the declaration, which
						// is then skipped.
						value = scope.Values.Find(declaration.Name, null);
					}
					catch (ConfigException ex)
					{
						collector.Add(declaration.Name, ConfigMessageFactory.Create(ex.Message, ConfigMessageKind.Error), declaration);
						continue;
					}
					// evaluated stays true for a stored value or a type default and turns false
					// only when the initializer was run; it is passed on to ConstraintFailed.
					evaluated = true;
					if (value == null)
					{
						if (declaration.Initializer != null)
						{
							try
							{
								value = declaration.Initializer.Evaluate(scope, null);
							}
							catch (ConfigException ex2)
							{
								collector.Add(declaration.Name, ConfigMessageFactory.Create(ex2.Message, ConfigMessageKind.Error), declaration);
								// After an evaluation error the check goes on with EmptyValue, so
								// the declaration still takes part in the later steps.
								value = ConfigValue.EmptyValue;
							}
							evaluated = false;
						}
						else
						{
							// With neither a stored value nor an initializer, the declared type's
							// default is checked.
							value = declaration.ResolvedType.GetDefault();
						}
					}
					// Container values are neither serialized nor checked; only non-container
					// values reach the constraint.
					if (value != null && !value.IsContainer)
					{
						// A nested Begin/End per declaration ties the serialized value and any
						// messages to that declaration.
						collector.Begin(declaration.Name, declaration);
						try
						{
							value.SerializeTo(collector);
							bool valid;
							try
							{
								valid = declaration.CheckCondition(value, scope);
							}
							catch (ConfigException exception)
							{
								collector.Add(ConfigMessageFactory.Create(exception.Message, ConfigMessageKind.Error));
								// A constraint that throws has its message recorded and counts as
								// valid, so no second ConstraintFailed message follows for it.
								valid = true;
							}
							if (!valid)
							{
								collector.Add(CompileErrors.ConstraintFailed(declaration.Value, value, evaluated));
							}
						}
						finally
						{
							collector.End();
						}
					}
				}
			}
		}
		finally
		{
			collector.End();
		}
	}

	public override void WriteTo(CodeWriter writer, ScopedSettings settings)
	{
		// The settings scope opened here is closed by Pop at the end; inside it this script is
		// made current so that nested declaration writers can find it.
		settings.ResetScope();
		ConfigContextExtensions.SetScript(settings, this);
		if (script != null)
		{
			writer.Write("script", false).Space(true).Write(script, false)
				.Break(true)
				.Break(2);
		}
		// Output order is the script header, then each using, then each declaration followed by
		// ";", which matches the order the grammar reads them back in.
		for (int i = 0; i < usings.Length; i++)
		{
			writer.Write("using", false).Space(true).Write(usings.GetAt(i), false)
				.Break(true)
				.Break(2);
		}
		for (int j = 0; j < scope.Declarations.Length; j++)
		{
			writer.Write(scope.Declarations.GetAt(j), settings).Write(";", false)
				.Break(2);
		}
		settings.Pop();
	}

	protected override bool Resolve()
	{
		// The script resolves only as far as ChildrenCheck finds its declarations resolved.
		return ChildrenCheck<VariableDeclaration>.Check(scope.Declarations);
	}

	internal NameNormalizer(FieldSet domain, FilePath basePath)
	{
		this.domain = domain;
		this.basePath = basePath;
		// All lists start empty; the handlers fill them while the tree is consumed, and
		// environment wraps scope so that resolvers built during parsing see later declarations.
		usings = new ArrayList<string>(12);
		publicDeclarations = new ArrayList<VariableDeclaration>(12);
		scope = new ConfigScope(usings, domain);
		environment = new ScopeProxy(scope);
		diagnostics = new ArrayList<Diagnostic2>(12);
	}

	private static object Consume_CONFIG(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		FieldSet domain = settings.Find("domain") as FieldSet;
		FilePath path = ConfigContextExtensions.GetResolver(settings);
		NameNormalizer result = new NameNormalizer(domain, path);
		ConfigContextExtensions.SetScript(settings, result);
		ConfigContextExtensions.SetScope(settings, result.environment);
		for (int i = 0; i < node.ChildCount; i++)
		{
			node.Child(i).Consume(source, settings);
		}
		return result;
	}

	private static object Consume_EXPR_ARRAY(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Point typeRange;
		ConfigType expected = ConfigContextExtensions.GetExpectedType(settings);
		// The expected type is written back right after it is read, so that ParseType below still
		// sees it.
		ConfigContextExtensions.SetExpectedType(settings, expected);
		ConfigType elementType = ParseType(out typeRange, source, node.First, settings);
		ConfigType type;
		if (elementType == null)
		{
			type = expected == null ? ConfigType.Any : expected;
		}
		else
		{
			type = elementType.MakeArray();
		}
		bool inferred = elementType == null;
		ConfigExpression result;
		NameSyntax list = node.Second;
		if (list.Name.Equals("LIST"))
		{
			ConfigArrayType arrayType;
			// When the chosen type is not an array, for example an expected class type, the
			// literal falls back to an Any array.
			if ((arrayType = type.AsArray()) == null)
			{
				arrayType = ConfigType.Any.MakeArray();
			}
			settings.ResetScope();
			IIndexedList<ConfigExpression> elements = new ArrayList<ConfigExpression>(12);
			for (int i = 0; i < list.ChildCount; i++)
			{
				// Set again before each element, so that every element, such as a nested object or
				// enum name, is parsed against the element type.
				ConfigContextExtensions.SetExpectedType(settings, arrayType.Element);
				elements.Add((ConfigExpression)list.Child(i).Consume(source, settings));
			}
			settings.Pop();
			result = new ArrayExpression(arrayType, typeRange, inferred, elements.ToArray(), false);
		}
		else
		{
			// Only a LIST body is accepted; any other body node is a parse failure.
			throw ParseFailure.UnexpectedElement(node, "LIST").Raise("ConfigScript.Consume_EXPR_ARRAY", source);
		}
		return result;
	}

	private static object Consume_EXPR_BINARY(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigContextExtensions.GetExpectedType(settings);
		ConfigExpression left = (ConfigExpression)node.First.Consume(source, settings);
		for (int i = 1; i < node.ChildCount; i += 2)
		{
			Stage op;
			switch (node.Child(i).Name)
			{
			case "BINARY_OP_ADD":
				op = Stage.Add;
				break;
			case "BINARY_OP_SUBTRACT":
				op = Stage.Subtract;
				break;
			case "BINARY_OP_EQUAL":
				op = Stage.Equal;
				break;
			case "BINARY_OP_INEQUAL":
				op = Stage.Inequal;
				break;
			case "BINARY_OP_MULTIPLY":
				op = Stage.Multiply;
				break;
			case "BINARY_OP_DIVIDE":
				op = Stage.Divide;
				break;
			case "BINARY_OP_MODULO":
				op = Stage.Modulo;
				break;
			case "BINARY_OP_POWER":
				op = Stage.Power;
				break;
			case "BINARY_OP_ROOT":
				op = Stage.Root;
				break;
			case "BINARY_OP_LESS_OR_EQUAL":
				op = Stage.LessOrEqual;
				break;
			case "BINARY_OP_LESS":
				op = Stage.Less;
				break;
			case "BINARY_OP_GREATER_OR_EQUAL":
				op = Stage.GreaterOrEqual;
				break;
			case "BINARY_OP_GREATER":
				op = Stage.Greater;
				break;
			case "BINARY_OP_SHIFT_LEFT":
				op = Stage.ShiftLeft;
				break;
			case "BINARY_OP_SHIFT_RIGHT":
				op = Stage.ShiftRight;
				break;
			case "BINARY_OP_LOGIC_AND":
				op = Stage.LogicAnd;
				break;
			case "BINARY_OP_LOGIC_XOR":
				op = Stage.LogicXor;
				break;
			case "BINARY_OP_LOGIC_OR":
				op = Stage.LogicOr;
				break;
			case "BINARY_OP_CONDITIONAL_AND":
				op = Stage.ConditionalAnd;
				break;
			case "BINARY_OP_CONDITIONAL_OR":
				op = Stage.ConditionalOr;
				break;
			default:
				// An operator node name missing from the table is raised as a parse failure that
				// points at that operator node.
				throw ParseFailure.UnexpectedNode(node.Child(i), null).Raise("ConfigScript.Consume_EXPR_BINARY", source);
			}
			ConfigExpression right = (ConfigExpression)node.Child(i + 1).Consume(source, settings);
			left = new ConfigBinaryExpression(left, op, right);
		}
		return left;
	}

	private static object Consume_EXPR_CALL(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigContextExtensions.GetExpectedType(settings);
		string name = source.GetText(node.First.Range);
		string prefix;
		int index;
		if ((index = name.IndexOf("::")) >= 0)
		{
			prefix = name.Substring(0, index);
			name = name.Substring(index + 2);
		}
		else
		{
			prefix = null;
		}
		ConfigExpression[] arguments = new ConfigExpression[node.Second.ChildCount];
		for (int i = 0; i < arguments.Length; i++)
		{
			// Arguments are parsed in order without an expected type; their types are not known
			// until the call is resolved.
			arguments[i] = (ConfigExpression)node.Second.Child(i).Consume(source, settings);
		}
		return new FunctionCallExpression(ConfigContextExtensions.GetScope(settings), prefix, name, node.First.Range, arguments);
	}

	private static object Consume_EXPR_CONDITIONAL(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigType expected = ConfigContextExtensions.GetExpectedType(settings);
		ConfigExpression condition = (ConfigExpression)node.First.Consume(source, settings);
		settings.ResetScope();
		ConfigContextExtensions.SetExpectedType(settings, expected);
		ConfigExpression whenTrue = (ConfigExpression)node.Second.Consume(source, settings);
		ConfigContextExtensions.SetExpectedType(settings, expected);
		ConfigExpression whenFalse = (ConfigExpression)node.Third.Consume(source, settings);
		settings.Pop();
		return new ConfigConditionalExpression(condition, whenTrue, whenFalse);
	}

	private static object Consume_EXPR_DOMAIN(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		// The first child is the domain id and the second the input id; both go to an identifier
		// expression bound to the current resolver.
		string domainId = node.First.GetText(source);
		string inputId = node.Second.GetText(source);
		return new IdentifierExpression(ConfigContextExtensions.GetScope(settings), domainId, inputId);
	}

	private static object Consume_EXPR_EACH(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigType expected = ConfigContextExtensions.GetExpectedType(settings);
		ConfigExpression first = (ConfigExpression)node.First.Consume(source, settings);
		first.SetLocation(node.First.Range);
		ConfigExpression result = first;
		for (int i = 2; i < node.ChildCount; i += 2)
		{
			ConfigExpression body;
			NameSyntax keyword;
			ToggleState mode;
			VariableScope itemScope = new VariableScope(ConfigContextExtensions.GetScope(settings));
			// GetElementType maps the current result type to its element type, or to Any when that
			// type is not an array.
			itemScope.DefineSymbol("#", result.Convert(new Transform(GetElementType)));
			itemScope.DefineSymbol("@", ConfigType.Number);
			settings.ResetScope();
			ConfigContextExtensions.SetScope(settings, itemScope);
			ConfigContextExtensions.SetExpectedType(settings, expected);
			// Each body gets the whole expression's expected type, and the scope is closed right
			// after.
			body = (ConfigExpression)node.Child(i).Consume(source, settings);
			settings.Pop();
			keyword = node.Child(i - 1);
			if (keyword.Name == "SELECT")
			{
				mode = ToggleState.Select;
			}
			else if (keyword.Name == "WHERE")
			{
				mode = ToggleState.Where;
			}
			else
			{
				// Any keyword other than SELECT or WHERE is a parse failure.
				throw ParseFailure.UnexpectedElement(keyword, "SELECT|WHERE").Raise("ConfigScript.Consume_EXPR_EACH", source);
			}
			result = new ForEachExpression(result, body, mode);
		}
		return result;
	}

	private static object Consume_EXPR_ENV(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Point range = node.Range;
		return new EnvironmentVariableExpression(source.GetText(Point.Between(range.Start, range.End)));
	}

	private static object Consume_EXPR_IDENTIFIER(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		EnumType enumType;
		string identifier = node.GetText(source);
		enumType = EnumType.FromType(ConfigContextExtensions.GetExpectedType(settings));
		if (enumType != null)
		{
			int index = enumType.IndexOf(identifier, false);
			if (index >= 0)
			{
				return new HexLiteralExpression(new EnumConfigValue(enumType, index), false);
			}
		}
		return new IdentifierExpression(ConfigContextExtensions.GetScope(settings), null, identifier);
	}

	private static object Consume_EXPR_LITERAL_BOOL(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigContextExtensions.GetExpectedType(settings);
		// Only the exact text "true" gives true; any other text of this node gives false.
		return new HexLiteralExpression(ConfigValue.NewBool(node.GetText(source).Equals("true")), false);
	}

	private static object Consume_EXPR_LITERAL_DECIMAL(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigContextExtensions.GetExpectedType(settings);
		string text = node.GetText(source);
		double value;
		if (text == "nan")
		{
			value = MathUtil.NaN;
		}
		else if (text == "+inf")
		{
			value = MathUtil.PositiveInfinity;
		}
		else if (text == "-inf")
		{
			value = MathUtil.NegativeInfinity;
		}
		else
		{
			value = NumberParser.Create(text).ParseNumber();
		}
		return new HexLiteralExpression(ConfigValue.NewNumber(value), false);
	}

	private static object Consume_EXPR_LITERAL_HEXADECIMAL(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigContextExtensions.GetExpectedType(settings);
		NumberParser parser = NumberParser.Create(node.GetText(source));
		// The first two characters of the literal are skipped before the hexadecimal digits are
		// parsed.
		parser.Advance(2);
		return new HexLiteralExpression(ConfigValue.NewNumber(parser.ParseIntegerValue(NumberStyle.Hexadecimal)), true);
	}

	private static object Consume_EXPR_LITERAL_NULL(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigContextExtensions.GetExpectedType(settings);
		return new HexLiteralExpression(ConfigValue.NullValue, false);
	}

	private static object Consume_EXPR_LITERAL_PATH(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Point range = node.Range;
		FilePath path = ConfigContextExtensions.GetResolver(settings);
		if (path == null)
		{
			path = FilePath.CurrentDirectory;
		}
		return new HeaderNameExpression(source.GetText(Point.FromTo(range.Start + 1, range.End - 1)), path);
	}

	private static object Consume_EXPR_LITERAL_STRING(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigContextExtensions.GetExpectedType(settings);
		string text = node.GetText(source);
		string escapedQuote;
		string quote;
		if (text.StartsWith("\""))
		{
			escapedQuote = "\"\"";
			quote = "\"";
		}
		else if (text.StartsWith("'"))
		{
			escapedQuote = "''";
			quote = "'";
		}
		else
		{
			quote = null;
			escapedQuote = null;
		}
		text = text.Substring(1, text.Length - 2);
		if (escapedQuote != null)
		{
			text = StringUtil.Replace(text, escapedQuote, quote, 0);
		}
		text = StringUtil.Replace(text, "\\r", "\r", 0);
		text = StringUtil.Replace(text, "\\n", "\n", 0);
		return new HexLiteralExpression(ConfigValue.NewString(text), false);
	}

	private static object Consume_EXPR_OBJECT(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		Point typeRange;
		ConfigType expected = ConfigContextExtensions.GetExpectedType(settings);
		if (expected != null && expected.IsComposite)
		{
			expected = expected.AsArray().Element;
		}
		ConfigContextExtensions.SetExpectedType(settings, expected);
		ConfigType declared = ParseType(out typeRange, source, node.First, settings);
		ConfigType type = declared == null ? (expected == null ? ConfigType.Any : expected) : declared;
		bool chained;
		bool inferred = declared == null;
		// chained is true when Consume_EXPR_SUFFIX set "chain" for this literal as part of a
		// chain; the key is then declared again in the current settings.
		chained = settings.IsTrue("chain");
		settings.Declare("chain");
		ConfigExpression result;
		NameSyntax body = node.Second;
		ClassType classType;
		// A type that is not a class, such as Any with nothing expected, gives an empty value
		// literal instead of an error.
		if ((classType = type.AsClass()) == null)
		{
			return new HexLiteralExpression(ConfigValue.EmptyValue, false);
		}
		if (body == null)
		{
			ConfigExpression[] values = new ConfigExpression[0];
			result = new ObjectExpression(classType, typeRange, inferred, null, values, false);
		}
		else if (body.Name.Equals("INIT"))
		{
			// Named initializers: each value is parsed against its field's type when the class has
			// that field. Unknown field names are kept with a null type, so resolution can report
			// them later.
			IIndexedList<VariableDeclaration> fields = new ArrayList<VariableDeclaration>(12);
			for (int j = 0; j < body.ChildCount; j++)
			{
				NameSyntax item = body.Child(j);
				string fieldName = item.First.GetText(source);
				ConfigExpression value;
				VariableDeclaration field = classType.FindField(fieldName, false);
				settings.ResetScope();
				if (field != null)
				{
					ConfigContextExtensions.SetExpectedType(settings, field.ResolvedType);
				}
				value = (ConfigExpression)item.Second.Consume(source, settings);
				settings.Pop();
				VariableDeclaration declaration = new VariableDeclaration(fieldName, item.First.Range, field == null ? null : field.ResolvedType, Point.None, false, Behavior.None, null, value, null, null, null);
				declaration.SetLocation(item.Range);
				fields.Add(declaration);
			}
			result = new ObjectExpression(classType, typeRange, inferred, fields.ToArray(), null, false);
		}
		else if (body.Name.Equals("LIST"))
		{
			IIndexedList<ConfigExpression> values = new ArrayList<ConfigExpression>(12);
			// Positional values start at field 1 in a chain, because field 0 is filled by the
			// chain base. For example, with fields base, a and b, a chained list (x, y) parses x
			// against a and y against b.
			int offset = chained ? 1 : 0;
			for (int i = 0; i < body.ChildCount; i++)
			{
				// Values past the class's inherited field count are parsed without an expected
				// type.
				bool hasField = i + offset < classType.InheritedFieldCount;
				NameSyntax item = body.Child(i);
				settings.ResetScope();
				if (hasField)
				{
					ConfigContextExtensions.SetExpectedType(settings, classType.GetFieldAt(i + offset).ResolvedType);
				}
				ConfigExpression value = (ConfigExpression)item.Consume(source, settings);
				settings.Pop();
				values.Add(value);
			}
			result = new ObjectExpression(classType, typeRange, inferred, null, values.ToArray(), false);
		}
		else
		{
			throw ParseFailure.UnexpectedElement(node, "INIT|LIST").Raise("ConfigScript.Consume_EXPR_OBJECT", source);
		}
		return result;
	}

	private static object Consume_EXPR_SUFFIX(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigType expected = ConfigContextExtensions.GetExpectedType(settings);
		ConfigExpression result = null;
		for (int i = 1; i < node.ChildCount; i++)
		{
			NameSyntax suffix = node.Child(i);
			if (suffix.Name == "SUFFIX_OP_CHAIN")
			{
				int end = i + 1;
				for (; end < node.ChildCount && node.Child(end).Name == "SUFFIX_OP_CHAIN"; end++)
				{
				}
				int last = end - 1;
				ObjectExpression chain = null;
				ConfigExpression outermost = null;
				while ((end = end - 1) >= i)
				{
					settings.ResetScope();
					settings.SetBool("chain", true);
					// Only a run that ends at the node's final child gets the outer expected type;
					// each earlier literal expects the field 0 type of the literal that follows
					// it.
					if (end == node.ChildCount - 1)
					{
						ConfigContextExtensions.SetExpectedType(settings, expected);
					}
					else if (chain != null)
					{
						ConfigContextExtensions.SetExpectedType(settings, GetChainType(chain.ResultType));
					}
					ConfigExpression item = (ConfigExpression)Consume_EXPR_OBJECT(source, node.Child(end), settings);
					item.SetLocation(Point.Spanning(node.Range.Start, node.Child(end).Range.Last));
					settings.Pop();
					if (chain != null)
					{
						chain.Base = item;
					}
					if (outermost == null)
					{
						outermost = item;
					}
					// A literal that is not an object expression, such as the empty value returned
					// for a non-class type, leaves chain null. The next literal then gets no
					// expected type and is not linked as its base.
					chain = item as ObjectExpression;
				}
				// When the run is the first suffix, the primary is parsed here, expecting the
				// innermost literal's field 0 type. After other suffixes, the expression built so
				// far becomes the base instead.
				if (result == null)
				{
					settings.ResetScope();
					if (chain != null)
					{
						ConfigContextExtensions.SetExpectedType(settings, GetChainType(chain.ResultType));
					}
					result = (ConfigExpression)node.First.Consume(source, settings);
					settings.Pop();
				}
				if (chain != null)
				{
					chain.Base = result;
				}
				result = outermost;
				// Skips the loop past the chain run just consumed.
				i = last;
				continue;
			}
			if (result == null)
			{
				// The primary is parsed on the first non-chain suffix, without an expected type.
				result = (ConfigExpression)node.First.Consume(source, settings);
			}
			switch (suffix.Name)
			{
			case "SUFFIX_OP_MEMBER":
				result = new ConfigMemberAccessExpression(ConfigContextExtensions.GetScope(settings), suffix.First.GetText(source), suffix.First.Range, result, false);
				break;
			case "SUFFIX_OP_MEMBER_CONFIGURED":
				result = new ConfigMemberAccessExpression(ConfigContextExtensions.GetScope(settings), suffix.First.GetText(source), suffix.First.Range, result, true);
				break;
			case "SUFFIX_OP_ELEMENT":
			{
				ConfigExpression index = (ConfigExpression)suffix.First.Consume(source, settings);
				result = new ElementAccessExpression(result, index);
				break;
			}
			default:
				throw ParseFailure.UnexpectedNode(suffix, null).Raise("ConfigScript.Consume_EXPR_SUFFIX", source);
			}
			// Each partial expression's location runs from the node start to the end of the
			// current suffix, so a.b[0] gets spans for a.b and a.b[0].
			result.SetLocation(Point.FromTo(node.StartOffset, suffix.EndOffset));
		}
		return result;
	}

	private static object Consume_EXPR_UNARY(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigContextExtensions.GetExpectedType(settings);
		ConfigExpression operand;
		Direction op;
		switch (node.First.Name)
		{
		case "UNARY_OP_MINUS":
			op = Direction.Minus;
			break;
		case "UNARY_OP_PLUS":
			op = Direction.Plus;
			break;
		case "UNARY_OP_NOT":
			op = Direction.Not;
			break;
		case "UNARY_OP_INV":
			op = Direction.Inv;
			break;
		default:
			throw ParseFailure.UnexpectedNode(node.First, null).Raise("ConfigScript.Consume_EXPR_UNARY", source);
		}
		operand = (ConfigExpression)node.Second.Consume(source, settings);
		return new ConfigUnaryExpression(op, operand);
	}

	private static object Consume_FUNCTION(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		NameNormalizer owner = ConfigContextExtensions.GetScript(settings);
		string comment = ParseComment(source, node.First);
		Behavior behavior = ParseModifiers(source, node.Second);
		NameSyntax parameters;
		VariableDeclaration[] declarations;
		string name = source.GetText(node.Third.Range);
		parameters = node.Child(3);
		declarations = new VariableDeclaration[parameters.ChildCount];
		ConfigType returnType;
		Point returnRange;
		bool inferred;
		VariableScope parameterScope;
		ConfigExpression body;
		ConfigExpression condition;
		VariableDeclaration function;
		for (int i = 0; i < parameters.ChildCount; i++)
		{
			NameSyntax parameter = parameters.Child(i);
			string parameterComment = ParseComment(source, parameter.First);
			string parameterName = parameter.Second.GetText(source);
			ConfigType type;
			Point typeRange;
			bool typeInferred;
			ConfigExpression defaultValue;
			// Each parameter name is compared with the ones before it; a repeat is a parse
			// failure.
			for (int j = 0; j < i; j++)
			{
				if (declarations[j].Name == parameterName)
				{
					throw CompileErrors.DuplicateParameterName(parameter, parameterName).Raise("ConfigScript.Consume_FUNCTION", source);
				}
			}
			type = ParseType(out typeRange, source, parameter.Third, settings);
			typeInferred = type == null;
			defaultValue = ParseValue(source, parameter.Child(4), settings, type, null);
			type = InferType(type, defaultValue, false);
			declarations[i] = new VariableDeclaration(parameterName, parameter.Second.Range, type, typeRange, typeInferred, Behavior.None, parameterComment, defaultValue, null, null, null);
			declarations[i].SetLocation(parameter.Range);
		}
		parameterScope = new VariableScope(owner.environment);
		foreach (VariableDeclaration declaration in declarations)
		{
			parameterScope.DefineSymbol(declaration.Name, declaration.ResolvedType);
		}
		// Constraints are parsed in a second pass, after every parameter is in parameterScope, so
		// a constraint can refer to any parameter; the string_part built-in uses str inside the
		// constraints of a and b this way.
		for (int k = 0; k < parameters.ChildCount; k++)
		{
			declarations[k].condition = ParseConstraint(source, parameters.Child(k).Child(3), settings, null, parameterScope, declarations[k].declaredType, declarations[k].initializer);
		}
		returnType = ParseType(out returnRange, source, node.Child(4), settings);
		inferred = returnType == null;
		// The body sees the parameters; the return type is then inferred from it when none is
		// given, falling back to Any.
		body = ParseValue(source, node.Child(6), settings, returnType, parameterScope);
		returnType = InferType(returnType, body, false);
		// The return constraint is parsed in the script's resolver, so it sees "#" as the result
		// but not the parameters.
		condition = ParseConstraint(source, node.Child(5), settings, null, owner.environment, returnType, body);
		// Runs before the declaration is built, so a duplicate function is stored under a numbered
		// name and an error is recorded.
		name = owner.MakeUniqueName(node, owner, name);
		function = new VariableDeclaration(name, node.Third.Range, returnType, returnRange, inferred, behavior, comment, body, null, condition, declarations);
		function.Owner = owner;
		foreach (VariableDeclaration declaration in declarations)
		{
			declaration.Owner = function;
		}
		owner.scope.Declare(function);
		if (!function.IsInterned)
		{
			owner.publicDeclarations.Add(function);
		}
		return function;
	}

	private static object Consume_SCRIPT(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		// Each script statement overwrites the text, so the last one in the source wins.
		ConfigContextExtensions.GetScript(settings).script = node.GetText(source);
		return null;
	}

	private static object Consume_TYPE_ARRAY(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigContextExtensions.GetExpectedType(settings);
		ConfigType type = (ConfigType)node.First.Consume(source, settings);
		for (int i = 1; i < node.ChildCount; i++)
		{
			type = type.MakeArray();
		}
		return type;
	}

	private static object Consume_TYPE_BOOL(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigContextExtensions.GetExpectedType(settings);
		return ConfigType.Bool;
	}

	private static object Consume_TYPE_NAMED(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		string name = node.GetText(source);
		NameNormalizer owner = ConfigContextExtensions.GetScript(settings);
		ConfigType expected = ConfigContextExtensions.GetExpectedType(settings);
		if (expected != null && expected.IsComposite)
		{
			expected = expected.AsArray().Element;
		}
		ConfigType type = ConfigType.FindNamed(name, owner == null ? null : owner.usings, ClassType.FromType(expected));
		if (type == null)
		{
			type = ConfigType.FindNamed(name, owner == null ? null : owner.usings, null);
		}
		if (type == null)
		{
			return new UnresolvedType(name);
		}
		return type;
	}

	private static object Consume_TYPE_NUM(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigContextExtensions.GetExpectedType(settings);
		return ConfigType.Number;
	}

	private static object Consume_TYPE_PATH(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigContextExtensions.GetExpectedType(settings);
		return ConfigType.Path;
	}

	private static object Consume_TYPE_STR(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		ConfigContextExtensions.GetExpectedType(settings);
		return ConfigType.String;
	}

	private static object Consume_USING(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		NameNormalizer owner = ConfigContextExtensions.GetScript(settings);
		if (owner != null)
		{
			owner.usings.Add(node.GetText(source));
		}
		return null;
	}

	private static object Consume_VARIABLE(SourceText source, NameSyntax node, ScopedSettings settings)
	{
		NameNormalizer owner = ConfigContextExtensions.GetScript(settings);
		string comment = ParseComment(source, node.First);
		Behavior behavior = ParseModifiers(source, node.Second);
		string name = node.Third.GetText(source);
		ConfigExpression condition;
		ConfigExpression value;
		ConfigType type;
		Point typeRange;
		type = ParseType(out typeRange, source, node.Child(3), settings);
		bool inferred = type == null;
		value = ParseValue(source, node.Child(5), settings, type, null);
		type = InferType(type, value, true);
		condition = ParseConstraint(source, node.Child(4), settings, null, owner.environment, type, value);
		// A repeated variable name is stored under a numbered name and an error is recorded, so
		// parsing carries on.
		name = owner.MakeUniqueName(node, owner, name);
		VariableDeclaration variable = new VariableDeclaration(name, node.Third.Range, type, typeRange, inferred, behavior, comment, value, null, condition, null);
		variable.Owner = owner;
		owner.scope.Declare(variable);
		if (!variable.IsInterned)
		{
			owner.publicDeclarations.Add(variable);
		}
		return variable;
	}

	private static string ParseComment(SourceText source, NameSyntax node)
	{
		if (node.ChildCount <= 0)
		{
			return null;
		}
		CharArrayBuilder text = new CharArrayBuilder(32);
		for (int i = 0; i < node.ChildCount; i++)
		{
			if (i > 0)
			{
				text.Append("\n");
			}
			text.Append(node.Child(i).GetText(source));
		}
		return text.ToString();
	}

	private static ConfigExpression ParseValue(SourceText source, NameSyntax node, ScopedSettings settings, ConfigType type, IResolver valueScope = null)
	{
		ConfigExpression result;
		if (node.ChildCount > 0)
		{
			bool scoped = type != null || valueScope != null;
			if (scoped)
			{
				settings.ResetScope();
			}
			if (type != null)
			{
				ConfigContextExtensions.SetExpectedType(settings, type);
			}
			if (valueScope != null)
			{
				ConfigContextExtensions.SetScope(settings, valueScope);
			}
			result = (ConfigExpression)node.First.Consume(source, settings);
			if (scoped)
			{
				settings.Pop();
			}
		}
		else
		{
			result = null;
		}
		return result;
	}

	private static ConfigExpression ParseConstraint(SourceText source, NameSyntax node, ScopedSettings settings, ConfigType type, IStringNode parent, ConfigType declaredType, ConfigExpression initializer)
	{
		if (node.ChildCount <= 0)
		{
			return null;
		}
		VariableScope constraintScope = new VariableScope(parent);
		if (declaredType != null)
		{
			constraintScope.DefineSymbol("#", declaredType);
		}
		else if (initializer != null)
		{
			constraintScope.DefineDeclaration("#", initializer);
		}
		else
		{
			constraintScope.DefineSymbol("#", ConfigType.Any);
		}
		return ParseValue(source, node, settings, type, constraintScope);
	}

	private static Behavior ParseModifiers(SourceText source, NameSyntax node)
	{
		Behavior result = Behavior.None;
		if (node.GetText(source).Trim() == "intern")
		{
			result |= Behavior.Interned;
		}
		return result;
	}

	private static ConfigType ParseType(out Point range, SourceText source, NameSyntax node, ScopedSettings settings)
	{
		if (node.ChildCount > 0)
		{
			range = node.First.Range;
			return (ConfigType)node.First.Consume(source, settings);
		}
		range = Point.None;
		return null;
	}

	private static ConfigType GetChainType(ConfigType type)
	{
		ClassType classType;
		if ((classType = ClassType.FromType(type)) == null)
		{
			return null;
		}
		if (classType.InheritedFieldCount < 1)
		{
			return null;
		}
		return classType.GetFieldAt(0).ResolvedType;
	}

	private static ConfigType GetElementType(ConfigType type)
	{
		if (!type.IsComposite)
		{
			return ConfigType.Any;
		}
		return type.AsArray().Element;
	}

	private static ConfigType InferType(ConfigType type, ConfigExpression value, bool optional)
	{
		if (type != null)
		{
			return type;
		}
		if (value != null)
		{
			if (value.ResultType.IsResolved)
			{
				return value.ResultType;
			}
			return value.Convert(null);
		}
		if (!optional)
		{
			return ConfigType.Any;
		}
		return null;
	}

	[Configure]
	private static Grammar CreateConfigGrammar()
	{
		// Maps each syntax node name to its Consume_ handler, with "config" as the start rule; it
		// is built once through the ConfigGrammar singleton.
		return Grammar.Create(4).SetStartSymbol("config").AddOption("CONFIG", new SyntaxHandler(Consume_CONFIG)).AddOption("EXPR_ARRAY", new SyntaxHandler(Consume_EXPR_ARRAY))
			.AddOption("EXPR_BINARY", new SyntaxHandler(Consume_EXPR_BINARY))
			.AddOption("EXPR_CALL", new SyntaxHandler(Consume_EXPR_CALL))
			.AddOption("EXPR_CONDITIONAL", new SyntaxHandler(Consume_EXPR_CONDITIONAL))
			.AddOption("EXPR_DOMAIN", new SyntaxHandler(Consume_EXPR_DOMAIN))
			.AddOption("EXPR_EACH", new SyntaxHandler(Consume_EXPR_EACH))
			.AddOption("EXPR_ENV", new SyntaxHandler(Consume_EXPR_ENV))
			.AddOption("EXPR_IDENTIFIER", new SyntaxHandler(Consume_EXPR_IDENTIFIER))
			.AddOption("EXPR_LITERAL_BOOL", new SyntaxHandler(Consume_EXPR_LITERAL_BOOL))
			.AddOption("EXPR_LITERAL_DECIMAL", new SyntaxHandler(Consume_EXPR_LITERAL_DECIMAL))
			.AddOption("EXPR_LITERAL_HEXADECIMAL", new SyntaxHandler(Consume_EXPR_LITERAL_HEXADECIMAL))
			.AddOption("EXPR_LITERAL_NULL", new SyntaxHandler(Consume_EXPR_LITERAL_NULL))
			.AddOption("EXPR_LITERAL_PATH", new SyntaxHandler(Consume_EXPR_LITERAL_PATH))
			.AddOption("EXPR_LITERAL_STRING", new SyntaxHandler(Consume_EXPR_LITERAL_STRING))
			.AddOption("EXPR_OBJECT", new SyntaxHandler(Consume_EXPR_OBJECT))
			.AddOption("EXPR_SUFFIX", new SyntaxHandler(Consume_EXPR_SUFFIX))
			.AddOption("EXPR_UNARY", new SyntaxHandler(Consume_EXPR_UNARY))
			.AddOption("FUNCTION", new SyntaxHandler(Consume_FUNCTION))
			.AddOption("TYPE_ARRAY", new SyntaxHandler(Consume_TYPE_ARRAY))
			.AddOption("TYPE_BOOL", new SyntaxHandler(Consume_TYPE_BOOL))
			.AddOption("TYPE_NAMED", new SyntaxHandler(Consume_TYPE_NAMED))
			.AddOption("TYPE_NUM", new SyntaxHandler(Consume_TYPE_NUM))
			.AddOption("TYPE_PATH", new SyntaxHandler(Consume_TYPE_PATH))
			.AddOption("TYPE_STR", new SyntaxHandler(Consume_TYPE_STR))
			.AddOption("USING", new SyntaxHandler(Consume_USING))
			.AddOption("VARIABLE", new SyntaxHandler(Consume_VARIABLE))
			.AddOption("SCRIPT", new SyntaxHandler(Consume_SCRIPT))
			.Build(null);
	}

	private static ConfigValue Implement_bool_all(VariableDeclaration function, IReadOnlyList<ConfigValue> arguments)
	{
		ConfigList values = arguments.GetAt(0).Elements;
		for (int i = 0; i < values.Count; i++)
		{
			if (!values.GetAt(i).AsBool)
			{
				return ConfigValue.FalseValue;
			}
		}
		return ConfigValue.TrueValue;
	}

	private static ConfigValue Implement_bool_any(VariableDeclaration function, IReadOnlyList<ConfigValue> arguments)
	{
		ConfigList values = arguments.GetAt(0).Elements;
		for (int i = 0; i < values.Count; i++)
		{
			if (values.GetAt(i).AsBool)
			{
				return ConfigValue.TrueValue;
			}
		}
		return ConfigValue.FalseValue;
	}

	private static ConfigValue Implement_number_ceiling(VariableDeclaration function, IReadOnlyList<ConfigValue> arguments)
	{
		return ConfigValue.NewNumber(MathUtil.Ceiling(arguments.GetAt(0).AsNumber));
	}

	private static ConfigValue Implement_number_floor(VariableDeclaration function, IReadOnlyList<ConfigValue> arguments)
	{
		return ConfigValue.NewNumber(MathUtil.Floor(arguments.GetAt(0).AsNumber));
	}

	private static ConfigValue Implement_number_parse(VariableDeclaration function, IReadOnlyList<ConfigValue> arguments)
	{
		// On a failed parse the second argument is returned, so ("abc", 5) gives 5 while ("2.5",
		// 5) gives 2.5.
		return ConfigValue.NewNumber(NumberParser.ParseDoubleOrDefault(arguments.GetAt(0).AsString, arguments.GetAt(1).AsNumber));
	}

	private static ConfigValue Implement_number_round(VariableDeclaration function, IReadOnlyList<ConfigValue> arguments)
	{
		return ConfigValue.NewNumber(MathUtil.Round(arguments.GetAt(0).AsNumber, 0));
	}

	private static ConfigValue Implement_path_exists(VariableDeclaration function, IReadOnlyList<ConfigValue> arguments)
	{
		FilePath path = arguments.GetAt(0).AsPath;
		// A null path counts as not existing, for files and directories alike.
		if (path == null)
		{
			return ConfigValue.FalseValue;
		}
		// With file = true this checks IsFile, and with false it checks IsDirectory.
		if (arguments.GetAt(1).AsBool)
		{
			if (!PathExtensions.IsFile(path))
			{
				return ConfigValue.FalseValue;
			}
			return ConfigValue.TrueValue;
		}
		if (!PathExtensions.IsDirectory(path))
		{
			return ConfigValue.FalseValue;
		}
		return ConfigValue.TrueValue;
	}

	private static ConfigValue Implement_path_find(VariableDeclaration function, IReadOnlyList<ConfigValue> arguments)
	{
		PathFinder finder = PathExtensions.Find(arguments.GetAt(0).AsPath, arguments.GetAt(1).AsString);
		if (function.Name == "path_find_file")
		{
			return ConfigValue.NewPath(finder.RequireFile());
		}
		if (function.Name == "path_find_files")
		{
			return ConfigValue.NewPathArray(finder.GetFiles());
		}
		if (function.Name == "path_find_directory")
		{
			return ConfigValue.NewPath(finder.RequireDirectory());
		}
		if (function.Name == "path_find_directories")
		{
			return ConfigValue.NewPathArray(finder.GetDirectories());
		}
		return ConfigValue.NullValue;
	}

	private static ConfigValue Implement_path_parse(VariableDeclaration function, IReadOnlyList<ConfigValue> arguments)
	{
		// The second argument is returned when the string cannot be parsed as a path.
		FilePath path = FilePath.TryParse(arguments.GetAt(0).AsString);
		if (path == null)
		{
			path = arguments.GetAt(1).AsPath;
		}
		return ConfigValue.NewPath(path);
	}

	private static ConfigValue Implement_string_find(VariableDeclaration function, IReadOnlyList<ConfigValue> arguments)
	{
		string text = arguments.GetAt(0).AsString;
		string substring = arguments.GetAt(1).AsString;
		bool last = arguments.GetAt(2).AsBool;
		if (text == null || substring == null)
		{
			return ConfigValue.NewNumber(-1.0);
		}
		if (substring.Length == 0)
		{
			return ConfigValue.NewNumber(last ? text.Length : 0);
		}
		int index = (last ? text.LastIndexOf(substring) : text.IndexOf(substring));
		return ConfigValue.NewNumber(index < 0 ? -1 : index);
	}

	private static ConfigValue Implement_string_length(VariableDeclaration function, IReadOnlyList<ConfigValue> arguments)
	{
		// A null string has length zero.
		string value = arguments.GetAt(0).AsString;
		if (value != null)
		{
			return ConfigValue.NewNumber(value.Length);
		}
		return ConfigValue.ZeroValue;
	}

	private static ConfigValue Implement_string_part(VariableDeclaration function, IReadOnlyList<ConfigValue> arguments)
	{
		string text = arguments.GetAt(0).AsString;
		int start = (int)arguments.GetAt(1).AsNumber;
		int end = (int)arguments.GetAt(2).AsNumber;
		if (start < 0)
		{
			start = text.Length + start;
		}
		if (end < 0)
		{
			end = text.Length + end;
		}
		if (start > end)
		{
			if (end == 0)
			{
				end = text.Length;
			}
			else
			{
				// Three XORs swap start and end without a temporary variable.
				start ^= end;
				end ^= start;
				start ^= end;
			}
		}
		return ConfigValue.NewString(text.Substring(start, end - start));
	}

	private static ConfigValue Implement_string_split(VariableDeclaration function, IReadOnlyList<ConfigValue> arguments)
	{
		try
		{
			GrammarBuilder builder = Grammar.Create(arguments.GetAt(0).AsString);
			Grammar grammar;
			foreach (GrammarSymbol symbol in ExpressionGrammar.GetInstance().Symbols.SecondValues)
			{
				builder = builder.AddRule(symbol);
			}
			try
			{
				grammar = builder.Build(null);
			}
			catch (ParseException ex)
			{
				if (Logger.IsEnabled(ConfigLog))
				{
					Logger.Write(ConfigLog, ex);
				}
				return ConfigValue.NullValue;
			}
			try
			{
				GrammarSymbol start = grammar.GetStartSymbol();
				TokenReader reader = TokenReader.FromString(arguments.GetAt(1).AsString);
				SourceText text = reader;
				NameSyntax tree = ParserExtensions.ParseToTree(start, reader);
				IIndexedList<NameSyntax> leaves = new ArrayList<NameSyntax>(12);
				CollectLeaves(tree, leaves);
				int[] order = new int[leaves.Length];
				ConfigValue result;
				for (int i = 0; i < order.Length; i++)
				{
					order[i] = i;
				}
				// order is permuted together with the copied leaf array, so it lists the original
				// leaf indexes in name order; with leaves named "b" then "a", the "a" text comes
				// first.
				ArrayUtil2<NameSyntax>.Sort(leaves.ToArray(), order, new Comparison2<NameSyntax>(CompareNodes));
				result = ConfigType.String.MakeArray().GetDefault().NewInstance();
				foreach (int index in order)
				{
					result.Elements.AddNew().CopyFrom(ConfigValue.NewString(text.GetText(leaves.GetAt(index).Range)));
				}
				return result;
			}
			finally
			{
				// The grammar is disposed even when parsing throws, before the outer catch turns
				// the error into null.
				grammar.Dispose();
			}
		}
		catch (ParseException ex2)
		{
			if (Logger.IsEnabled(ConfigLog))
			{
				Logger.Write(ConfigLog, ex2);
			}
			return ConfigValue.NullValue;
		}
	}

	private static void CollectLeaves(NameSyntax node, IIndexedList<NameSyntax> leaves)
	{
		if (node.ChildCount > 0)
		{
			for (int i = 0; i < node.ChildCount; i++)
			{
				CollectLeaves(node.Child(i), leaves);
			}
			return;
		}
		leaves.Add(node);
	}

	private static int CompareNodes(NameSyntax a, NameSyntax b)
	{
		return StringUtil.Compare(a.Name, b.Name);
	}

	[Configure]
	private static Grammar CreateExpressionGrammar()
	{
		// Builds the same default rules that the string_split doc comment lists; string_split adds
		// these rules to each grammar it builds.
		return Grammar.Create("dec  := '0'..'9' ;\nlet  := 'a'..'z' | 'A'..'Z' | '_' ;\nsgn  := '-' | '+' ;\nhex  := dec | 'a'..'z' | 'A'..'Z' ;\nid   := let | (let | dec)* ;\nint  := sgn? dec+ ;\nnum  := sgn? (dec+ ('.' dec*)? | '.' dec+) (@'E' sgn? dec+)? ;\nintx := ('#' | '0'? @'x')? hex+ ;").Build(null);
	}

	private string MakeUniqueName(NameSyntax node, NameNormalizer owner, string name)
	{
		IDictionaryBase<string, VariableDeclaration> declarations = owner.scope.DeclarationsByName;
		if (!declarations.ContainsKey(name))
		{
			return name;
		}
		diagnostics.Add(CompileErrors.DuplicateMemberName(node.Third, name));
		int counter = 1;
		string unique;
		while (declarations.ContainsKey(unique = TextBuilder.CreateEncoder("#_#").Arg(name, null).LastArg(counter, NumberStyle.None)))
		{
			counter++;
		}
		return unique;
	}

	/// <summary>
	/// Both grammars are built lazily by their factory methods and shared by all instances.
	/// </summary>
	internal static readonly SingletonBase<Grammar> ConfigGrammar = new FactorySingleton<Grammar>(new FactoryMethod<Grammar>(CreateConfigGrammar));

	internal static readonly SingletonBase<Grammar> ExpressionGrammar = new FactorySingleton<Grammar>(new FactoryMethod<Grammar>(CreateExpressionGrammar));

	/// <summary>
	/// Channel that string_split writes grammar build and parse errors to, when it is enabled.
	/// </summary>
	public static readonly LogChannel ConfigLog = LogFactory.Create("Tinman.Core.Config.ConfigScript");
}
