/*
 * Turns a parsed class tree into shader source files by walking it as a visitor. Visit(CodeUnit)
 * matches each unit to a stage mapping to choose its output path. Visit(ClassSymbol) then writes
 * the class according to its role: program, configuration, constant buffer, resources or parameter
 * struct. Text goes into an in-memory CodeWriter opened by BeginFile; EndFile later replaces the
 * include placeholder with the #include lines gathered through AddInclude during the walk. Each
 * program member with a nonzero pipeline index also gets its own entry-point file and small
 * per-suffix variant files that include it. Writer, buffer, includes, OutputFile and
 * currentMapping are shared fields, so files are produced one at a time, in sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeKind = ShaderRole;

internal abstract class ShaderCodeWriter : ShaderGeneratorBase
{
	/// <summary>
	/// Passed as the visitor state to ask for a prototype declaration instead of a full definition.
	/// It is compared by reference, so only this exact object triggers prototype output.
	/// </summary>
	protected static readonly object PrototypeMarker = "FunctionPrototype";
	/// <summary>
	/// Component count for each allowed field type. CompareFields uses it to put larger fields
	/// before smaller ones.
	/// </summary>
	private static readonly IPairCollection<string, int> TypeSizes = CreateTypeSizes();

	protected FilePath OutputFile;
	protected CodeWriter Writer;
	/// <summary>
	/// One entry is pushed by each BeginIndent and popped by the matching EndIndent. Each entry
	/// records whether a parenthesis was opened, so every BeginIndent needs exactly one EndIndent
	/// after it.
	/// </summary>
	private readonly IDeque<bool> parenthesesStack;
	/// <summary>
	/// Sorted set of relative include paths for the file being written, so each include appears
	/// once and in order. BeginFile and EndFile both clear it.
	/// </summary>
	private readonly OrderedTreeSet<FilePath> includes;
	/// <summary>
	/// Set by Visit(CodeUnit) while one class is written and reset afterwards. BeginFile,
	/// Visit(ClassSymbol) and WriteVariantFile read its target and source names.
	/// </summary>
	private NameMapping currentMapping;
	private int paramNameWidth;
	/// <summary>
	/// Backing stream of the current Writer; EndFile reads the finished text from it.
	/// </summary>
	private MemoryTextStream buffer;
	private readonly string extension;
	/// <summary>
	/// Exists only while Visit(DocComment) runs. The doc-content visitors use it to decide spacing
	/// between words, so they are only valid inside a doc comment.
	/// </summary>
	private WordTokenizer tokenizer;

	/// <summary>
	/// extension is the output file suffix including its leading separator character.
	/// WriteVariantFile drops that first character to form a macro name.
	/// </summary>
	protected ShaderCodeWriter(string extension)
	{
		this.extension = extension;
		parenthesesStack = new Deque<bool>(12);
		includes = new OrderedTreeSet<FilePath>(new Comparison2<FilePath>(DefaultComparers<FilePath>.Compare), 12);
	}

	protected abstract string BufferKeyword { get; }

	protected abstract string VariableKeyword { get; }

	/// <summary>
	/// When true, parameter default values are written in full definitions as well as in
	/// prototypes.
	/// </summary>
	protected virtual bool EmitParameterDefaults {
		get { return false; }
	}

	/// <summary>
	/// Controls both the semantic keyword written before a stage parameter field and the SEMANTIC_
	/// tag written after it.
	/// </summary>
	protected virtual bool EmitSemantics {
		get { return true; }
	}

	/// <summary>
	/// WriteEntryPoint picks one of these overloads by pipeline index after checking the method's
	/// signature. The stage object carries integer arguments read from the method's first
	/// attribute.
	/// </summary>
	protected abstract void WriteStage(ComputeStage stage, OverloadCandidate method);

	protected abstract void WriteStage(GeometryStage stage, OverloadCandidate method);

	protected abstract void WriteStage(FragmentStage stage, OverloadCandidate method);

	protected abstract void WriteStage(TessControlStage stage, OverloadCandidate method);

	protected abstract void WriteStage(TessEvalStage stage, OverloadCandidate method);

	protected abstract void WriteStage(VertexStage stage, OverloadCandidate method);

	/// <summary>
	/// Maps a field behaviour flag to the keyword written before its type. It is used for
	/// group-shared program fields and for stage parameter fields.
	/// </summary>
	protected abstract string GetSemanticName(Attributes attribute);

	public sealed override void Visit(Argument node, object state)
	{
		// Only the argument's expression is written; the argument node adds no text of its own.
		node.Expression.Accept(this, null);
	}

	public sealed override void Visit(AttributeSymbol node, object state)
	{
		string name = node.AttributeType.Name.ToString();
		// Attributes with these three type names produce no output. Every other attribute stops
		// generation with a not-supported error.
		if (name == "Pure" || name == "UsedImplicitly" || name == "If") {
			return;
		}
		throw CreateNotSupported(node);
	}

	public sealed override void Visit(SwitchCase node, object state)
	{
		// A case with no value is the default label.
		if (node.Value == null) {
			Writer.Write("default", false);
		} else {
			Writer.Write("case", false).Space(true);
			node.Value.Accept(this, null);
		}
		Writer.Colon().NewLine(1);
		if (node.Statements.Length == 0) {
			return;
		}
		// A case whose only statement is a block is not indented, because the block writes its own
		// braces and indentation. Several statements, or a single non-block statement, are
		// indented one level under the label.
		bool indent = node.Statements.Length > 1 || !(node.Statements.GetAt(0) is Block);
		if (indent) {
			Writer.Indent(1);
		}
		for (int i = 0; i < node.Statements.Length; i++) {
			// Consecutive statements of a similar kind stay together; everything else is separated
			// by a blank line (see NeedsBlankLine).
			if (i > 0 && NeedsBlankLine(node.Statements.GetAt(i - 1), node.Statements.GetAt(i))) {
				Writer.NewLine(1);
			}
			node.Statements.GetAt(i).Accept(this, null);
		}
		if (indent) {
			Writer.Unindent(1);
		}
	}

	public sealed override void Visit(CodeUnit node, object state)
	{
		// Units in the System namespace produce no output file.
		if (node.Namespace.GetPart(0).DisplayText == "System") {
			return;
		}
		QualifiedName fullName = node.FullName;
		ClassSymbol declaration = null;
		OutputFile = null;
		currentMapping = null;
		// Every mapping is tested in turn. If more than one owner prefixes the name, the last
		// match wins, because later iterations overwrite currentMapping and OutputFile.
		foreach (NameMapping mapping in Stages) {
			if ((declaration = node.Declaration as ClassSymbol) != null && fullName.StartsWith(mapping.Owner)) {
				currentMapping = mapping;
				// The owner prefix and its following dot are cut off, and the remaining dots
				// become folders. For example, owner A.B with target T and unit A.B.C.D gives
				// T/C/D.
				OutputFile = FilePath.Parse(string.Concat(mapping.TargetName, "/", fullName.ToString().Substring(mapping.Owner.ToString().Length + 1).Replace(".", "/")));
			}
		}
		// Fails when the declaration is not a class or when no mapping's owner prefixes the unit's
		// name.
		if (declaration == null || OutputFile == null || currentMapping == null) {
			throw new Exception(string.Concat("Bad declaration name: ", fullName.ToString()));
		}
		// The path is made absolute under RootNode, and the writer's extension is appended.
		OutputFile = RootNode.Combine(OutputFile.AppendSuffix(extension));
		declaration.Accept(this, null);
		// Both fields are cleared so that no later visit writes through a finished unit's path or
		// mapping.
		OutputFile = null;
		currentMapping = null;
	}

	public sealed override void Visit(ClassSymbol node, object state)
	{
		SemanticInfo<ClassSymbol> info = AttributeArgumentExtensions.WrapAsValue<ClassSymbol>(node);
		// MethodSymbol members are left out here. Functions arrive as OverloadCandidate entries
		// with the Function stage, which WriteMembers and the entry-point loop handle.
		IIndexedList<SemanticInfo<MemberEntry>> members = new ArrayList<SemanticInfo<MemberEntry>>(12);
		foreach (MemberGroup group in node.MemberGroups) {
			foreach (MemberEntry member in group.Members) {
				if (!(member is MethodSymbol)) {
					members.Add(AttributeArgumentExtensions.WrapAsValue<MemberEntry>(member));
				}
			}
		}
		// The class's main file is registered with pipeline index 0 and no suffix before anything
		// is written.
		AddBucketEntry(OutputFile, currentMapping.TargetName, 0, null);
		if (info.Stage == CodeKind.Program) {
			BeginFile(OutputFile);
			WriteMembers("Shader Variables", members, info);
			// The main program file is written and closed first, because each WriteEntryPoint
			// calls BeginFile, which replaces Writer and clears includes.
			PathExtensions.WriteAllText(PathExtensions.CreateParentDirectory(OutputFile), EndFile(true), null, false);
			foreach (SemanticInfo<MemberEntry> entry in members) {
				// A nonzero pipeline index marks an entry point. WriteMembers leaves these out of
				// the Prototypes and Functions sections, and each gets its own file instead.
				if (entry.PipelineIndex != 0) {
					var method = (OverloadCandidate)entry.Source;
					AttributeSymbol attribute = method.Attributes.GetAt(0);
					// The extension is stripped, the method name is added, and the extension is
					// put back. For example, D plus the extension with a method Main gives D.Main
					// plus the extension, in the same folder.
					FilePath entryFile = OutputFile.TrimFromLast('.').AppendSuffix(string.Concat(".", entry.Source.Name.DisplayText)).AppendSuffix(extension);
					AddBucketEntry(entryFile, currentMapping.TargetName, 0, null);
					// The method's first attribute is taken as the source of the stage's integer
					// arguments.
					WriteEntryPoint(entryFile, (PrimitiveType)node, method, entry, (IRuleSetSource)attribute);
					foreach (MapEntry<string, string[]> suffix in Suffixes) {
						// A suffix's array lists the entry points excluded from that variant,
						// written as Type.Method. A variant file is written only when this entry
						// is not on that list.
						if (Array.IndexOf(suffix.Value, string.Format("{0}.{1}", ((SymbolNode)entry.Source).AsAlias.TypeName, entry.Source.Name)) < 0) {
							FilePath variant = WriteVariantFile(entryFile, suffix.Key, entry);
							// Variant files are registered with the entry's pipeline index and
							// their suffix, unlike the main and entry files, which use 0 and null.
							AddBucketEntry(variant, currentMapping.TargetName, entry.PipelineIndex, suffix.Key);
						}
					}
				}
			}
		} else {
			BeginFile(OutputFile);
			// Each constant becomes an #ifndef/#define/#endif group, so a value defined earlier by
			// the includer takes precedence over the default written here.
			if (info.Stage == CodeKind.Configuration) {
				WriteSectionHeader("Compile-time Configuration");
				foreach (SemanticInfo<MemberEntry> member in members) {
					StructField field = member.Stage == CodeKind.Constant ? member.Source as StructField : null;
					// Only static fields with the Constant stage are accepted. Anything else
					// aborts with the error below.
					if (field == null || (member.Source.Flags & RenderFlags.Static) == 0) {
						throw CreateNotSupportedWithDetail(member.Source, "All members must be compile-time constants.");
					}
					field.Doc?.Accept(this, null);
					Writer.Write("#ifndef", false).Space(true).Write(field.Name.DisplayText, false).NewLine(1).Write("#define", false).Space(true).Write(field.Name.DisplayText, false).Space(true);
					field.Variable.Value2.Accept(this, null);
					Writer.NewLine(1).Write("#endif", false).NewLine(2);
				}
			} else if (info.Stage == CodeKind.ConstantBuffer) {
				WriteSectionHeader("Constant Buffers");
				node.Doc?.Accept(this, null);
				// Opens a block named after the class, using the subclass's buffer keyword.
				Writer.Write(BufferKeyword, false).Space(true).Write(node.TypeName.ToString(), false).NewLine(1).OpenBrace().Indent(1);
				List<SemanticInfo<MemberEntry>> fields = members.ToList();
				// Sorted by CompareFields: explicit order first, then larger types first, then by
				// name.
				fields.Sort(CompareFields<MemberEntry>);
				foreach (SemanticInfo<MemberEntry> field in fields) {
					if (field.Stage != CodeKind.Field || (field.Source.Flags & RenderFlags.Static) == 0) {
						throw CreateNotSupportedWithDetail(field.Source, "Constant buffer fields must be 'public static'.");
					}
					if (field.Kind != Attributes.None) {
						throw CreateNotSupportedWithDetail(field.Source, "Constant buffer fields must not have special behaviour flags.");
					}
					TypeSymbol type = field.Source.Type;
					ArrayType array = type as ArrayType;
					// Arrays are checked against their element type, so float4[] is accepted like
					// float4.
					if (array != null) {
						type = array.ElementType;
					}
					// Only scalar, vector and the listed matrix types may appear in a constant
					// buffer.
					switch (type.ToString()) {
					case "bool":
					case "int":
					case "int2":
					case "int3":
					case "int4":
					case "float":
					case "float2":
					case "float3":
					case "float4":
					case "float2x2":
					case "float3x3":
					case "float3x4":
					case "float4x4":
						break;
					default:
						throw CreateNotSupportedWithDetail(field.Source, "Constant buffer field type is not allowed.");
					}
					Writer.NewLine(1);
					// The class info is passed as the state, so Visit(StructField) takes its
					// constant-buffer branch.
					field.Source.Accept(this, info);
				}
				Writer.EnsureNewLine().Unindent(1).Close().EndStatement(true).NewLine(2);
			} else if (info.Stage == CodeKind.Resources) {
				foreach (SemanticInfo<MemberEntry> field in members) {
					if ((field.Source.Flags & RenderFlags.Static) == 0) {
						throw CreateNotSupportedWithDetail(field.Source, "Shader resource fields must be 'public static'.");
					}
					if (field.Stage == CodeKind.Field) {
						TypeSymbol type = field.Source.Type;
						ArrayType array = type as ArrayType;
						if (array != null) {
							type = array.ElementType;
						}
						GenericTypeReference generic = type as GenericTypeReference;
						if (generic != null) {
							string name = generic.Name.ToString();
							// These generic resource names are accepted with any type arguments.
							if (name == "BUFFER" || name == "BUFFER_RW" || name == "TEXTURE_2D" || name == "TEXTURE_2D_ARRAY" || name == "TEXTURE_2D_RW" || name == "TEXTURE_CUBE") {
								continue;
							}
							// Any other generic type is accepted only with a single unresolved
							// argument whose name is one of the listed int or float scalar and
							// vector names.
							if (generic.TypeArguments.Length == 1) {
								TypeSymbol argument = generic.TypeArguments.GetAt(0);
								if (!argument.IsResolved) {
									switch (argument.ToString()) {
									case "int":
									case "int2":
									case "int3":
									case "int4":
									case "float":
									case "float2":
									case "float3":
									case "float4":
										continue;
									}
								}
							}
						} else {
							// A non-generic type is accepted only when it names one of the two
							// array kinds.
							ValueTypeNode valueType = type as ValueTypeNode;
							if (valueType != null) {
								string name = valueType.Name.ToString();
								if (name == "ARRAY" || name == "ARRAY_RW") {
									continue;
								}
							}
						}
						// Reached only when none of the accepted shapes matched; the continue
						// statements above skip this throw for valid fields.
						throw CreateNotSupportedWithDetail(field.Source, "Shader resource field type is invalid.");
					}
				}
				// The binding goes to an overridable hook, which writes nothing by default.
				EmitBufferRegister(info.Binding);
				WriteMembers("Shader Resources", members, info);
			} else if (info.Stage == CodeKind.StageParameters || info.Stage == CodeKind.StageData) {
				WriteSectionHeader("Shader Parameters");
				node.Doc?.Accept(this, null);
				Writer.Write("struct", false).Space(true).Write(node.TypeName.ToString(), false).NewLine(1).OpenBrace().Indent(1);
				// Stage parameter structs are sorted like constant buffers. Stage data structs
				// keep their declaration order.
				List<SemanticInfo<MemberEntry>> fields = members.ToList();
				if (info.Stage == CodeKind.StageParameters) {
					fields.Sort(CompareFields<MemberEntry>);
				}
				foreach (SemanticInfo<MemberEntry> field in fields) {
					// Every member of such a struct must have the StageField stage.
					if (field.Stage != CodeKind.StageField) {
						throw CreateNotSupportedWithDetail(field.Source, "Stage parameter struct field is invalid.");
					}
					Writer.NewLine(1);
					field.Source.Accept(this, info);
				}
				Writer.EnsureNewLine().Unindent(1).Close().EndStatement(true).NewLine(2);
			} else {
				throw new Exception(string.Concat("Unprocessable code unit: ", OutputFile?.ToString()));
			}
			// A single write covers every non-program role; the program branch writes its own
			// files above.
			PathExtensions.WriteAllText(PathExtensions.CreateParentDirectory(OutputFile), EndFile(true), null, false);
		}
	}

	public sealed override void Visit(BinaryExpression node, object state)
	{
		// While the writer is wrapping, the operator and right operand get two extra indent
		// levels. That indent is undone only after EndIndent has closed any parenthesis.
		int indent = Writer.IsWrapping ? 2 : 0;
		BeginIndent(node);
		node.Left.Accept(this, null);
		Writer.Space(true).Indent(indent);
		string op;
		// Assignment and binary operators share one lookup. An operator missing from
		// GetAssignmentOperator returns null, which ends generation here.
		if ((op = GetAssignmentOperator(node.Operator, node.ResultType)) == null) {
			throw CreateNotSupported(node);
		}
		Writer.Write(op, false).Space(true);
		node.Right.Accept(this, null);
		EndIndent();
		Writer.Unindent(indent);
	}

	public override void Visit(InvocationExpression node, object state)
	{
		BeginIndent(node);
		node.Target.Accept(this, null);
		// NoBreak is set only around the opening parenthesis, so a line wrap can never separate
		// the function name from its argument list.
		Writer.NoBreak = true;
		Writer.OpenParen();
		Writer.NoBreak = false;
		for (int i = 0; i < node.Arguments.Length; i++) {
			if (i > 0) {
				Writer.Comma(true).Space(true);
			}
			node.Arguments.GetAt(i).Accept(this, null);
		}
		Writer.Close();
		EndIndent();
	}

	public override void Visit(CastExpression node, object state)
	{
		// Only casts to predefined types are written, in C-style (type) value form.
		if (node.Type is PredefinedType) {
			BeginIndent(node);
			Writer.OpenParen();
			node.Type.Accept(this, null);
			Writer.Close().Space(true);
			node.Expression2.Accept(this, null);
			EndIndent();
			return;
		}
		throw CreateNotSupported(node);
	}

	public sealed override void Visit(ConditionalExpression node, object state)
	{
		BeginIndent(node);
		node.Condition.Accept(this, null);
		Writer.Space(true).Write("?", false).Space(true);
		node.ValueTrue.Accept(this, null);
		Writer.Space(true).Write(":", false).Space(true);
		node.ValueFalse.Accept(this, null);
		EndIndent();
	}

	public sealed override void Visit(IndexExpression node, object state)
	{
		BeginIndent(node);
		node.Target.Accept(this, null);
		Writer.OpenBracket();
		node.Index.Accept(this, null);
		Writer.Close();
		EndIndent();
	}

	public sealed override void Visit(LiteralExpression node, object state)
	{
		node.Literal.Accept(this, null);
	}

	public override void Visit(MemberAccessExpression node, object state)
	{
		BeginIndent(node);
		SymbolNode symbol = node.Node;
		MemberEntry member = symbol as MemberEntry;
		OverloadSet overloads = symbol as OverloadSet;
		if (member != null || overloads != null) {
			// Records an include from the accessing node's owning type to the target's owning
			// type. AddInclude ignores the case where both are the same type.
			AddInclude(((SymbolNode)node).AsAlias.QualifiedName, symbol.AsAlias.QualifiedName, extension);
		}
		// Constants, const members and overload sets are written by their reference name without
		// the target prefix. Everything else is written as target.name.
		if (member != null && (member is ConstantMember || (member.Flags & RenderFlags.Const) != 0) || overloads != null) {
			Writer.Write(GetReferenceName(symbol), false);
		} else {
			node.Target.Accept(this, null);
			Writer.WriteDot();
			node.Name.Accept(this, null);
		}
		EndIndent();
	}

	public sealed override void Visit(NamedCallExpression node, object state)
	{
		BeginIndent(node);
		// The symbol name is written exactly as stored.
		Writer.Write(node.SymbolName.ToString(), false);
		EndIndent();
	}

	public sealed override void Visit(ArrayCreation node, object state)
	{
		BeginIndent(node);
		// An array creation is written as a constructor-style call: Type(a, b).
		node.Type.Accept(this, null);
		Writer.OpenParen();
		for (int i = 0; i < node.Arguments.Length; i++) {
			if (i > 0) {
				Writer.Comma(true).Space(true);
			}
			node.Arguments.GetAt(i).Accept(this, null);
		}
		Writer.Close();
		EndIndent();
	}

	public sealed override void Visit(UnaryExpression node, object state)
	{
		BeginIndent(node);
		// Prefix and postfix forms differ only in whether the operator is written before or after
		// the operand. Any other operator aborts generation.
		switch (node.Operator) {
		case Priority.PostDecrement:
			node.Operand.Accept(this, null);
			Writer.Write("--", false);
			break;
		case Priority.PreDecrement:
			Writer.Write("--", false);
			node.Operand.Accept(this, null);
			break;
		case Priority.PostIncrement:
			node.Operand.Accept(this, null);
			Writer.Write("++", false);
			break;
		case Priority.PreIncrement:
			Writer.Write("++", false);
			node.Operand.Accept(this, null);
			break;
		case Priority.BitwiseNot:
			Writer.Write("~", false);
			node.Operand.Accept(this, null);
			break;
		case Priority.Negate:
			Writer.Write("-", false);
			node.Operand.Accept(this, null);
			break;
		case Priority.LogicalNot:
			Writer.Write("!", false);
			node.Operand.Accept(this, null);
			break;
		case Priority.Plus:
			Writer.Write("+", false);
			node.Operand.Accept(this, null);
			break;
		default:
			throw CreateNotSupported(node);
		}
		EndIndent();
	}

	public sealed override void Visit(RealLiteral node, object state)
	{
		Writer.Write(new RealLiteral(node.Value, false).ToString(), false);
	}

	public sealed override void Visit(IntegerLiteral node, object state)
	{
		// Unsigned literals are rejected.
		if (node.IsUnsigned) {
			throw CreateNotSupported(node);
		}
		long value = node.Value;
		string prefix;
		NumberStyle style;
		if (node.IsHex) {
			prefix = "0x";
			style = NumberStyle.Hexadecimal;
			// Hex literals keep only their low 32 bits. For example, a value of -1 is written as
			// 0xFFFFFFFF. Decimal values are written unchanged.
			value &= 4294967295L;
		} else {
			prefix = "";
			style = NumberStyle.Default;
		}
		Writer.Write(string.Concat(prefix, TextBuilder.FormatLong(value, style)), false);
	}

	public sealed override void Visit(LiteralValues node, object state)
	{
		// Only the shared True and False instances are accepted; they are matched by reference.
		if (ReferenceEquals(node, LiteralValues.False)) {
			Writer.Write("false", false);
			return;
		}
		if (ReferenceEquals(node, LiteralValues.True)) {
			Writer.Write("true", false);
			return;
		}
		throw CreateNotSupported(node);
	}

	public sealed override void Visit(ConstantMember node, object state)
	{
		// Written as keyword, type, reference name, "=" and value on one line.
		Writer.Write(VariableKeyword, false).Space(true);
		node.Type.Accept(this, null);
		Writer.Space(true).Write(GetReferenceName(node), false).Write(" = ", false);
		node.Variable.Value2.Accept(this, null);
		Writer.EndStatement(true).NewLine(1);
	}

	public sealed override void Visit(StructField node, object state)
	{
		string condition;
		if ((condition = GetCondition(node)) != null) {
			Writer.Write(condition, false).NewLine(1);
		}
		// The state must be the owning class's SemanticInfo; any other state makes this cast
		// throw.
		var owner = (SemanticInfo<ClassSymbol>)state;
		SemanticInfo<StructField> info = AttributeArgumentExtensions.WrapAsValue<StructField>(node);
		TypeSymbol type = node.Type;
		ArrayType array = type as ArrayType;
		if (array != null) {
			type = array.ElementType;
		}
		// Only fields with the Constant stage carry an initializer into the output.
		Expression initializer = info.Stage == CodeKind.Constant ? node.Variable.Value2 : null;
		string semantic = null;
		int semanticIndex = -1;
		node.Doc?.Accept(this, null);
		// In a program class, only group-shared fields may have a behaviour flag, and they get its
		// keyword first. Constants also get the variable keyword.
		if (owner.Stage == CodeKind.Program) {
			if (info.Kind == Attributes.GroupShared) {
				Writer.Write(GetSemanticName(Attributes.GroupShared), false).Space(true);
			} else if (info.Kind != Attributes.None) {
				throw CreateNotSupported(node);
			}
			if (info.Stage == CodeKind.Constant) {
				Writer.Write(VariableKeyword, false).Space(true);
			}
			type.Accept(this, null);
			Writer.Space(true).Write(GetReferenceName(node), false);
		} else if (owner.Stage == CodeKind.ConstantBuffer || owner.Stage == CodeKind.StageData) {
			if (info.Kind != Attributes.None) {
				throw CreateNotSupported(node);
			}
			type.Accept(this, null);
			Writer.Space(true).Write(GetReferenceName(node), false);
		} else if (owner.Stage == CodeKind.Resources) {
			if (info.Kind != Attributes.None) {
				throw CreateNotSupported(node);
			}
			// The cast runs before the GenericTypeReference test, so the field type must be a ValueTypeNode
			// or this throws an InvalidCastException.
			var valueType = (ValueTypeNode)type;
			GenericTypeReference generic = type as GenericTypeReference;
			if (generic != null) {
				TypeSymbol argument = generic.TypeArguments.GetAt(0);
				// A resource whose single type argument is a stage data struct needs that struct's
				// file included.
				if (argument.IsResolved && AttributeArgumentExtensions.WrapAsValue<SymbolNode>(argument.Symbol).Stage == CodeKind.StageData) {
					AddInclude(((SymbolNode)node).AsAlias.QualifiedName, argument.Symbol.AsAlias.QualifiedName, extension);
				}
			}
			// The generic argument is passed as text, or null when the type is not generic.
			WriteResourceField(node, GetReferenceName(node), valueType.Name.ToString(), generic?.TypeArguments.GetAt(0).ToString());
		} else if (owner.Stage == CodeKind.StageParameters) {
			if (info.Kind == Attributes.GroupShared) {
				throw CreateNotSupported(node);
			}
			// Stage parameter fields keep their plain name rather than GetReferenceName, and may
			// carry the semantic keyword of their behaviour flag.
			if (EmitSemantics && info.Kind != Attributes.None) {
				Writer.Write(GetSemanticName(info.Kind), false).Space(true);
			}
			type.Accept(this, null);
			Writer.Space(true).Write(node.Name.ToString(), false);
			// A category semantic takes precedence. Without a category, the system value decides.
			// Without either, a custom semantic is built.
			switch (info.Category) {
			case Direction2.Color:
				semantic = "COLOR";
				break;
			case Direction2.Position:
				semantic = "POSITION";
				break;
			case Direction2.Normal:
				semantic = "NORMAL";
				break;
			case Direction2.TexCoord:
				semantic = "TEXCOORD";
				break;
			case Direction2.Tangent:
				semantic = "TANGENT";
				break;
			default:
				switch (info.SystemValue) {
				case ShaderSystemValue.Position:
					semantic = "SYSTEM_POSITION";
					break;
				case ShaderSystemValue.Target:
					semantic = "SYSTEM_TARGET";
					break;
				case ShaderSystemValue.Depth:
					semantic = "SYSTEM_DEPTH";
					break;
				case ShaderSystemValue.DepthLessEqual:
					semantic = "SYSTEM_DEPTH_LESS_EQUAL";
					break;
				case ShaderSystemValue.DepthGreaterEqual:
					semantic = "SYSTEM_DEPTH_GREATER_EQUAL";
					break;
				case ShaderSystemValue.DispatchId:
					semantic = "SYSTEM_DISPATCH_ID";
					break;
				case ShaderSystemValue.ThreadId:
					semantic = "SYSTEM_THREAD_ID";
					break;
				case ShaderSystemValue.TessellateFactorInner:
					semantic = "SYSTEM_TESSELLATE_FACTOR_INNER";
					break;
				case ShaderSystemValue.TessellateFactorOuter:
					semantic = "SYSTEM_TESSELLATE_FACTOR_OUTER";
					break;
				default:
					// The custom semantic is built from the owning type and field name and then
					// uppercased; for example, type Foo with field uv gives CUSTOM(FOO_UV). A
					// field whose type is itself a stage parameter struct gets no semantic.
					if (!type.IsResolved || AttributeArgumentExtensions.WrapAsValue<SymbolNode>(type.Symbol).Stage != CodeKind.StageParameters) {
						semantic = string.Concat("CUSTOM(", ((SymbolNode)node).AsAlias.TypeName.ToString(), "_", node.Name.ToString(), ")").ToUpper();
					} else {
						semantic = null;
					}
					break;
				}
				break;
			}
			if (info.Category == Direction2.None) {
				// With a category, the binding is always used as the semantic index. Without one,
				// only the Position and Target system values take it; for example, Target with
				// binding 1 gives SEMANTIC_SYSTEM_TARGET(1). Other system values get no index.
				semanticIndex = info.SystemValue == ShaderSystemValue.Position || info.SystemValue == ShaderSystemValue.Target ? info.Binding : -1;
			} else {
				semanticIndex = info.Binding;
			}
		} else {
			throw CreateNotSupported(node);
		}
		// An array length, when present, follows the name in brackets.
		if (info.LengthArg != null) {
			Writer.OpenBracket();
			info.LengthArg.Accept(this, null);
			Writer.Close();
		}
		if (initializer != null) {
			Writer.Space(true).Write("=", false).Space(true);
			initializer.Accept(this, null);
		}
		// The semantic tag goes after any initializer, and its index goes in parentheses only when
		// it is zero or more.
		if (EmitSemantics && semantic != null) {
			Writer.Space(true).Write("SEMANTIC_", false).Write(semantic, false);
			if (semanticIndex >= 0) {
				Writer.OpenParen().Write(semanticIndex.ToString(), false).Close();
			}
		}
		Writer.EndStatement(true).NewLine(1);
		// Closes the #if written at the start for a conditional field.
		if (condition != null) {
			Writer.Write("#endif", false).NewLine(1);
		}
	}

	public sealed override void Visit(OverloadCandidate node, object state)
	{
		string condition;
		if ((condition = GetCondition(node)) != null) {
			Writer.Write(condition, false).NewLine(1);
		}
		// Prototype output adds the doc comment and ends with a semicolon. Definition output
		// writes the body instead. The same state is passed on to the parameters so they can
		// decide about defaults.
		bool isPrototype = PrototypeMarker == state;
		if (isPrototype) {
			node.Doc?.Accept(this, null);
		}
		for (int i = 0; i < node.Attributes.Length; i++) {
			node.Attributes.GetAt(i).Accept(this, null);
		}
		node.Type.Accept(this, null);
		Writer.Space(true).Write(GetReferenceName(node), false).OpenParen().Indent(2);
		for (int i = 0; i < node.Parameters.Length; i++) {
			if (i > 0) {
				// A break is allowed before each parameter separator. MarkWrapIndent sets the
				// column that wrapped parameters continue at.
				Writer.AllowBreak();
				Writer.NoBreak = true;
				Writer.Write(", ", false);
				Writer.MarkWrapIndent();
			}
			node.Parameters.GetAt(i).Accept(this, state);
		}
		Writer.Unindent(2).Close();
		if (isPrototype) {
			Writer.EndStatement(true).NewLine(1);
		} else {
			Writer.NewLine(1);
			node.Body.Accept(this, null);
		}
		if (condition != null) {
			Writer.Write("#endif", false).NewLine(1);
		}
	}

	public sealed override void Visit(ParameterInfo node, object state)
	{
		SemanticInfo<ParameterInfo> info = AttributeArgumentExtensions.WrapAsValue<ParameterInfo>(node);
		// Parameters may carry neither a behaviour flag nor a system value.
		if (info.Kind != Attributes.None || info.SystemValue != ShaderSystemValue.None) {
			throw CreateNotSupported(node);
		}
		// A negative direction is written as out, zero as inout, and a positive direction with no
		// qualifier.
		if (node.Direction < 0) {
			Writer.Write("out ", false);
		} else if (node.Direction == 0) {
			Writer.Write("inout ", false);
		}
		node.Type.Accept(this, null);
		Writer.Space(true).Write(node.Name.ToString(), false);
		if (info.LengthArg != null) {
			Writer.OpenBracket();
			info.LengthArg.Accept(this, null);
			Writer.Close();
		}
		if (node.DefaultValue.Value2 != null) {
			// Defaults are written in prototypes, and in definitions only when
			// EmitParameterDefaults is true.
			if (state == PrototypeMarker || EmitParameterDefaults) {
				Writer.Write(" = ", false);
				node.DefaultValue.Value2.Accept(this, null);
			}
		}
	}

	public sealed override void Visit(Block node, object state)
	{
		Writer.EnsureNewLine().OpenBrace().Indent(1).NewLine(1);
		Statement previous = null;
		for (int i = 0; i < node.Statements.Length; i++) {
			// Statements rejected by ShouldEmitStatement are skipped entirely. The blank-line
			// check compares each statement with the last one actually written.
			if (ShouldEmitStatement(node, i)) {
				Statement statement = node.Statements.GetAt(i);
				if (previous != null && NeedsBlankLine(previous, statement)) {
					Writer.NewLine(1);
				}
				previous = statement;
				statement.Accept(this, null);
			}
		}
		Writer.EnsureNewLine().Unindent(1).Close().NewLine(1);
	}

	public sealed override void Visit(CommentBlock node, object state)
	{
		// The // prefix applies to every line written until it is cleared below.
		Writer.SetLinePrefix("// ");
		Writer.EnsureNewLine();
		for (int i = 0; i < node.Lines.Count; i++) {
			Writer.Write(node.Lines.GetLine(i), false).NewLine(1);
		}
		Writer.SetLinePrefix(null);
	}

	public sealed override void Visit(DoWhileStatement node, object state)
	{
		// The body goes on its own lines and the while condition follows the closing brace.
		Writer.Write("do", false).NewLine(1);
		node.Body.Accept(this, null);
		Writer.EnsureNewLine().Write("while", false).Space(true).OpenParen();
		node.Condition.Accept(this, null);
		Writer.Close().EndStatement(true).NewLine(1);
	}

	public override void Visit(ExpressionStatement node, object state)
	{
		node.Expression.Accept(this, null);
		Writer.EndStatement(true).NewLine(1);
	}

	public sealed override void Visit(ForStatement node, object state)
	{
		Writer.Write("for", false).Space(true).OpenParen();
		// The loop variable is optional. When it is absent, the header starts with the separator.
		node.Variable?.Accept(this, null);
		Writer.EndStatement(true).Space(true);
		node.Condition.Accept(this, null);
		Writer.EndStatement(true).Space(true);
		for (int i = 0; i < node.Increments.Length; i++) {
			if (i > 0) {
				Writer.Comma(true).Space(true);
			}
			node.Increments.GetAt(i).Accept(this, null);
		}
		Writer.Close().NewLine(1);
		WriteNestedStatement(node.Statement2);
	}

	public sealed override void Visit(IfStatement node, object state)
	{
		Writer.Write("if", false).Space(true).OpenParen();
		node.Condition.Accept(this, null);
		Writer.Close().NewLine(1);
		WriteNestedStatement(node.TrueStatement);
		if (node.FalseStatement != null) {
			Writer.EnsureNewLine().Write("else", false);
			// An else followed by another if is written as else if on one line, and the nested if
			// writes the rest of the chain.
			if (node.FalseStatement is IfStatement) {
				Writer.Space(true);
				node.FalseStatement.Accept(this, null);
				return;
			}
			Writer.NewLine(1);
			WriteNestedStatement(node.FalseStatement);
		}
	}

	public sealed override void Visit(ReturnStatement node, object state)
	{
		Writer.Write("return", false);
		if (node.Value3 != null) {
			Writer.Space(true);
			// Two extra indent levels apply only if the returned expression wraps.
			Writer.Indent(2);
			node.Value3.Accept(this, null);
			Writer.Unindent(2);
		}
		Writer.EndStatement(true).NewLine(1);
	}

	public sealed override void Visit(JumpStatement node, object state)
	{
		// Only the shared Break and Continue instances are accepted; they are matched by
		// reference.
		if (ReferenceEquals(node, JumpStatement.Break)) {
			Writer.Write("break", false);
		} else if (ReferenceEquals(node, JumpStatement.Continue)) {
			Writer.Write("continue", false);
		} else {
			throw CreateNotSupported(node);
		}
		Writer.EndStatement(true).NewLine(1);
	}

	public sealed override void Visit(SwitchStatement node, object state)
	{
		Writer.Write("switch", false).Space(true).OpenParen();
		node.Expression.Accept(this, null);
		Writer.Close().NewLine(1).OpenBrace().Indent(1).NewLine(1);
		for (int i = 0; i < node.Cases.Length; i++) {
			// A blank line separates consecutive case groups.
			if (i > 0) {
				Writer.NewLine(1);
			}
			node.Cases.GetAt(i).Accept(this, null);
		}
		Writer.Unindent(1).Close().NewLine(1);
	}

	public sealed override void Visit(VariableStatement node, object state)
	{
		node.Variable.Accept(this, null);
		Writer.EndStatement(true).NewLine(1);
	}

	public sealed override void Visit(WhileStatement node, object state)
	{
		Writer.Write("while", false).Space(true).OpenParen();
		node.Expression.Accept(this, null);
		Writer.Close();
		WriteNestedStatement(node.Statement4);
	}

	public sealed override void Visit(ArrayType node, object state)
	{
		// Only one-dimensional arrays are accepted. Only the element type is written here; the
		// length is written after the name by the declaration visitors.
		if (node.Rank != 1) {
			throw CreateNotSupported(node);
		}
		node.ElementType.Accept(this, null);
	}

	public sealed override void Visit(PredefinedType node, object state)
	{
		// Predefined types are matched by reference against the four supported singletons.
		if (ReferenceEquals(node, PredefinedType.Bool)) {
			Writer.Write("bool", false);
			return;
		}
		if (ReferenceEquals(node, PredefinedType.Float)) {
			Writer.Write("float", false);
			return;
		}
		if (ReferenceEquals(node, PredefinedType.Int)) {
			Writer.Write("int", false);
			return;
		}
		if (ReferenceEquals(node, PredefinedType.Void)) {
			Writer.Write("void", false);
			return;
		}
		throw CreateNotSupported(node);
	}

	public sealed override void Visit(ConstantSymbol node, object state)
	{
		node.Type.Accept(this, null);
		Writer.Space(true).Write(node.Name.DisplayText, false);
		if (node.Value2 != null) {
			// An initialized value is written as = value. An allocated default value writes
			// nothing. An allocated array with a length writes [length]. Any other combination
			// aborts.
			if (node.State == ResolutionState.Initialized) {
				Writer.Space(true).Write("=", false).Space(true);
				node.Value2.Accept(this, null);
				return;
			}
			if (node.State == ResolutionState.Allocated) {
				if (node.Value2 is DefaultExpression) {
					return;
				}
				ArrayCreation creation = node.Value2 as ArrayCreation;
				if (creation != null && creation.Length != null) {
					Writer.OpenBracket();
					creation.Length.Accept(this, null);
					Writer.Close();
					return;
				}
			}
			throw CreateNotSupported(node);
		}
	}

	public sealed override void Visit(DocComment node, object state)
	{
		// Writes a block comment with @brief, @param, @returns and @see tags. The line prefixes
		// are chosen so continuation lines line up under the text that follows each tag.
		tokenizer = new WordTokenizer(null);
		Writer.Write("/*!", false).NewLine(1);
		Writer.SetLinePrefix(" * ");
		Writer.Write("@brief", false).Space(true);
		// The prefix is ten characters wide, the same as " * @brief ", so wrapped summary lines
		// start under the first summary word.
		Writer.SetLinePrefix(" *        ");
		node.Summary.Accept(this, null);
		Writer.SetLinePrefix(" * ");
		Writer.EnsureNewLine();
		if (node.Remarks != null) {
			Writer.NewLine(1);
			node.Remarks.Accept(this, null);
			Writer.EnsureNewLine();
		}
		// For example, parameters a and color give a width of 5, so every description starts in
		// the same column.
		paramNameWidth = 0;
		for (int i = 0; i < node.Parameters.Length; i++) {
			paramNameWidth = MathUtil.Max(paramNameWidth, node.Parameters.GetAt(i).Name.DisplayText.Length);
		}
		for (int i = 0; i < node.Parameters.Length; i++) {
			if (i == 0) {
				Writer.NewLine(1);
			}
			node.Parameters.GetAt(i).Accept(this, null);
			Writer.NewLine(1);
		}
		if (node.Value != null) {
			Writer.NewLine(1);
			node.Value.Accept(this, null);
		}
		for (int i = 0; i < node.SeeAlsoList.Length; i++) {
			if (i == 0) {
				Writer.NewLine(1);
			}
			node.SeeAlsoList.GetAt(i).Accept(this, null);
			Writer.NewLine(1);
		}
		Writer.SetLinePrefix(null);
		Writer.Write(" */", false).NewLine(1);
		tokenizer = null;
	}

	public sealed override void Visit(DocBlockContent node, object state)
	{
		for (int i = 0; i < node.Blocks.Length; i++) {
			if (i > 0) {
				Writer.EnsureNewLine().NewLine(1);
			}
			// The tokenizer is reset for each block so spacing state does not carry from one
			// paragraph to the next.
			tokenizer.Reset();
			node.Blocks.GetAt(i).Accept(this, null);
		}
	}

	public sealed override void Visit(WhitespaceNode node, object state)
	{
		Writer.NewLine(1);
		// A line break marks the next word as pending, which affects whether ApplyFlags asks for a
		// leading space.
		tokenizer.MarkPending();
	}

	public sealed override void Visit(CodeBlockNode node, object state)
	{
		Writer.EnsureNewLine().NewLine(1);
		for (int i = 0; i < node.Lines.Count; i++) {
			if (i > 0) {
				Writer.NewLine(1);
			}
			Writer.Write(node.Lines.GetLine(i), false);
		}
		// The code lines are written verbatim with a blank line after them, and the next word is
		// marked pending.
		Writer.NewLine(2);
		tokenizer.MarkPending();
	}

	public sealed override void Visit(ListNode node, object state)
	{
		Writer.EnsureNewLine();
		for (int i = 0; i < node.Items.Length; i++) {
			Writer.NewLine(1);
			if (node.IsNumbered) {
				// Numbered lists start counting at 1; other lists use a dash.
				Writer.Write(string.Concat((i + 1).ToString(), "."), false);
			} else {
				Writer.Write("-", false);
			}
			Writer.Space(true);
			tokenizer.MarkPending();
			Writer.Indent(1);
			node.Items.GetAt(i).Accept(this, null);
			Writer.Unindent(1);
		}
		Writer.NewLine(2);
		tokenizer.MarkPending();
	}

	public sealed override void Visit(ParamRefNode node, object state)
	{
		// ApplyFlags returns true when the node needs a space before it.
		if (tokenizer.ApplyFlags(node.Flags)) {
			Writer.Space(true);
		}
		Writer.OpenGroup("'", "'").Write(node.ParamName.DisplayText, false).Close();
	}

	public sealed override void Visit(SeeNode node, object state)
	{
		if (tokenizer.ApplyFlags(node.Flags)) {
			Writer.Space(true);
		}
		Writer.Write("'" + GetValueText(node.Reference) + "'", false);
	}

	public sealed override void Visit(TextNode2 node, object state)
	{
		if (tokenizer.ApplyFlags(node.Flags)) {
			Writer.Space(true);
		}
		Writer.Write(node.Text, false);
	}

	public sealed override void Visit(ParaNode node, object state)
	{
		for (int i = 0; i < node.Nodes.Length; i++) {
			node.Nodes.GetAt(i).Accept(this, null);
		}
	}

	public sealed override void Visit(ParamNode node, object state)
	{
		// Pads the name to the widest name plus one space. For width 5, "@param a" gets five
		// spaces, while "@param color" gets one.
		Writer.Write("@param", false).Space(true).Write(node.Name.DisplayText, false).Write(TextBuilder.RepeatChar(' ', paramNameWidth - node.Name.DisplayText.Length + 1), false);
		tokenizer.MarkPending();
		// The continuation prefix is the width plus 8 spaces after " * ", matching the length of
		// "@param " plus the padded name.
		Writer.SetLinePrefix(string.Concat(" * ", TextBuilder.RepeatChar(' ', paramNameWidth + 8)));
		node.Content.Accept(this, null);
		Writer.SetLinePrefix(" * ");
	}

	public sealed override void Visit(SeeAlsoNode node, object state)
	{
		// Unresolved see-also references abort generation, unlike inline see references, which
		// fall back to their raw text.
		if (!node.Reference.IsResolved) {
			throw CreateNotSupported(node);
		}
		Writer.Write("@see", false).Space(true).Write("'" + GetValueText(node.Reference) + "'", false);
	}

	public sealed override void Visit(ValueNode node, object state)
	{
		Writer.Write("@returns", false).Space(true);
		// This prefix is twelve characters wide, the same as " * @returns ", so wrapped lines line
		// up with the description.
		Writer.SetLinePrefix(" *          ");
		node.Content.Accept(this, null);
		Writer.SetLinePrefix(" * ");
		Writer.EnsureNewLine();
	}

	[HotPath]
	protected static string GetValueText(MemberRefNode node)
	{
		if (!node.IsResolved) {
			return node.Member.ToString();
		}
		return GetReferenceName(node.Parent2);
	}

	[HotPath]
	protected static string GetReferenceName(SymbolNode node)
	{
		MemberEntry member = node as MemberEntry;
		if (member != null) {
			CodeKind ownerStage = AttributeArgumentExtensions.WrapAsValue<SymbolModifier>(node.AsAlias).Stage;
			if (ownerStage == CodeKind.ConstantBuffer || ownerStage == CodeKind.Resources) {
				CodeKind stage = AttributeArgumentExtensions.WrapAsValue<SymbolNode>(node).Stage;
				if (stage == CodeKind.Constant || stage == CodeKind.StageField) {
					return member.Name.DisplayText;
				}
				if (stage == CodeKind.Field) {
					return string.Concat("g_", StringUtil.FormatIdentifier(member.Name.DisplayText));
				}
				if (stage != CodeKind.Function) {
					throw CreateNotSupported(node);
				}
			} else if (ownerStage == CodeKind.Configuration) {
				return member.Name.DisplayText;
			}
		}
		PrimitiveType type = node as PrimitiveType;
		if (type != null) {
			return type.Name.DisplayText;
		}
		throw CreateNotSupported(node);
	}

	/// <summary>
	/// Maps both assignment and binary operators to their text. It returns null for any operator
	/// not listed, and Visit(BinaryExpression) treats null as unsupported. The type parameter lets
	/// subclasses choose text per operand type.
	/// </summary>
	protected virtual string GetAssignmentOperator(Level op, TypeSymbol type)
	{
		switch (op) {
		case Level.Assign:
			return "=";
		case Level.AddAssign:
			return "+=";
		case Level.DivideAssign:
			return "/=";
		case Level.AndAssign:
			return "&=";
		case Level.OrAssign:
			return "|=";
		case Level.XorAssign:
			return "^=";
		case Level.MultiplyAssign:
			return "*=";
		case Level.ShiftLeftAssign:
			return "<<=";
		case Level.ShiftRightAssign:
			return ">>=";
		case Level.SubtractAssign:
			return "-=";
		case Level.Equal:
			return "==";
		case Level.Greater:
			return ">";
		case Level.GreaterOrEqual:
			return ">=";
		case Level.Less:
			return "<";
		case Level.LessOrEqual:
			return "<=";
		case Level.NotEqual:
			return "!=";
		case Level.LogicalAnd:
			return "&&";
		case Level.LogicalOr:
			return "||";
		case Level.BitwiseAnd:
			return "&";
		case Level.BitwiseOr:
			return "|";
		case Level.BitwiseXor:
			return "^";
		case Level.Add:
			return "+";
		case Level.Divide:
			return "/";
		case Level.Multiply:
			return "*";
		case Level.ShiftLeft:
			return "<<";
		case Level.ShiftRight:
			return ">>";
		case Level.Subtract:
			return "-";
		default:
			return null;
		}
	}

	/// <summary>
	/// Pops the entry pushed by the matching BeginIndent and closes the parenthesis only if one was
	/// opened.
	/// </summary>
	protected void EndIndent()
	{
		if (parenthesesStack.Pop()) {
			Writer.Close();
		}
	}

	protected void BeginIndent(Expression node)
	{
		// The expression's own NeedsParentheses flag decides whether it is wrapped in parentheses.
		bool needsParentheses = node.NeedsParentheses;
		parenthesesStack.Push(needsParentheses);
		if (needsParentheses) {
			Writer.OpenParen();
		}
	}

	protected void AddInclude(QualifiedName from, QualifiedName to, string fileExtension)
	{
		// References within the same type add no include.
		if (from.Equals(to)) {
			return;
		}
		FilePath directory = FilePath.Parse(from.ToString().Replace(".", "/")).GetParent();
		// Both qualified names become slash-separated paths, and the target is expressed relative
		// to the including type's folder.
		FilePath relative = PathExtensions.MakeRelative(FilePath.Parse(to.ToString().Replace(".", "/")), directory, false, true);
		includes.Add(relative.AppendSuffix(fileExtension));
	}

	[Hook]
	protected virtual void EmitBufferRegister(int binding)
	{
	}

	protected virtual string GetRegisterSuffix(string suffix)
	{
		// Returning null means variant files get no register line.
		return null;
	}

	[HotPath]
	protected virtual bool ShouldEmitStatement(Block block, int index)
	{
		return true;
	}

	/// <summary>
	/// By default a resource is written as typeName(argument, name), or as typeName(name) when it
	/// has no argument.
	/// </summary>
	protected virtual void WriteResourceField(StructField field, string name, string typeName, string argument)
	{
		Writer.Write(typeName, false).OpenParen();
		if (argument != null) {
			Writer.Write(argument, false).Comma(true).Space(true);
		}
		Writer.Write(name, false).Close();
	}

	private static IPairCollection<string, int> CreateTypeSizes()
	{
		var map = new ConfigHashMap<string, int>(12);
		IDictionaryBase<string, int> sizes = map;
		string[] names = { "bool", "float", "float2", "float2x2", "float3", "float3x3", "float3x4", "float4", "float4x4", "int", "int2", "int3", "int4" };
		int[] counts = { 1, 1, 2, 4, 3, 9, 12, 4, 16, 1, 2, 3, 4 };
		for (int i = 0; i < names.Length; i++) {
			sizes.SetValue(names[i], counts[i]);
		}
		// Array type names such as float4[] share the count of their element type, so array fields
		// sort by element size.
		for (int i = 0; i < names.Length; i++) {
			sizes.SetValue(names[i] + "[]", counts[i]);
		}
		return map;
	}

	[HotPath]
	private static string GetCondition(MemberEntry member)
	{
		SemanticInfo<MemberEntry> info = AttributeArgumentExtensions.WrapAsValue<MemberEntry>(member);
		if (info.Condition == null) {
			return null;
		}
		var condition = new FeatureCondition(info.Condition);
		// For example, an expected feature X gives #ifdef GX_X, and an unexpected one gives
		// #ifndef GX_X.
		return string.Format("#if{0}def GX_{1}", condition.Expected ? "" : "n", condition.Name);
	}

	[HotPath]
	private static bool NeedsBlankLine(Statement previous, Statement current)
	{
		// Consecutive declarations stay together, as do consecutive expression statements whose
		// expressions have the same node type. For example, two assignments stay together, while
		// an assignment followed by a call gets a blank line.
		if (previous is VariableStatement && current is VariableStatement) {
			return false;
		}
		ExpressionStatement previousExpression = previous as ExpressionStatement;
		if (previousExpression != null) {
			ExpressionStatement currentExpression = current as ExpressionStatement;
			if (currentExpression != null && previousExpression.Expression.GetType() == currentExpression.Expression.GetType()) {
				return false;
			}
		}
		return true;
	}

	[HotPath]
	internal static int CompareFields<T>(SemanticInfo<T> a, SemanticInfo<T> b) where T : MemberEntry
	{
		int result;
		if ((result = a.Order.CompareTo(b.Order)) != 0) {
			return result;
		}
		if ((result = TypeSizes.GetValueOrDefault(a.Source.Type.ToString(), 0).CompareTo(TypeSizes.GetValueOrDefault(b.Source.Type.ToString(), 0))) != 0) {
			return -result;
		}
		return a.Source.Name.CompareTo(b.Source.Name);
	}

	private static bool IsParameterStruct(SymbolNode symbol)
	{
		// True only for a non-null symbol whose role is StageParameters.
		return symbol != null && AttributeArgumentExtensions.WrapAsValue<SymbolNode>(symbol).Stage == CodeKind.StageParameters;
	}

	[HotPath]
	private IEnumerable<ImportKey> GetImports(MemberEntry member, string suffix)
	{
		// Entries are keyed by scope in ordinal order, so a later import with the same scope
		// replaces an earlier one. A null tag applies to every suffix, and null extra data applies
		// to every entry point.
		IPairDeque<string, ImportKey> imports = new RankedTreeMap<string, ImportKey>(new Comparison2<string>(StringUtil.CompareOrdinal), 12);
		string fullName = string.Concat(((SymbolNode)member).AsAlias.TypeName.ToString(), ".", member.Name.ToString());
		for (int i = 0; i < Imports.Length; i++) {
			ImportKey import = Imports.GetAt(i);
			if (import.Tag == null || import.Tag == suffix) {
				if (import.Extra == null || import.Extra == fullName) {
					imports.SetValue(import.Scope, import);
				}
			}
		}
		return imports.SecondValues;
	}

	private void BeginFile(FilePath file)
	{
		includes.Clear();
		// Every file starts with an include of the common header under RootNode, made relative to
		// the file's folder.
		includes.Add(PathExtensions.MakeRelative(RootNode.Combine("GpuX").AppendSuffix(extension), file.GetParent(), false, true));
		Writer = new CodeWriter(buffer = new MemoryTextStream(1024L), 100, "  ", FormatOptions.None);
		// SourceName is a format string given the file name; when it is blank, no header is
		// written.
		string header = string.IsNullOrWhiteSpace(currentMapping.SourceName) ? "" : string.Concat(string.Format(currentMapping.SourceName, file.Name).Trim(), "\n\n");
		// The include guard is the file's path relative to RootNode, without extension, with
		// backslashes turned into double underscores and dots into underscores, all uppercased.
		string guard = PathExtensions.MakeRelative(file.TrimFromLast('.'), RootNode, false, true).ToString().Replace("\\", "__").Replace(".", "_").ToUpper();
		// The placeholder marks where EndFile later inserts the #include lines collected while the
		// body was written.
		Writer.Write(string.Format("{0}#ifndef {1}\r\n#define {1}\r\n__INCLUDE_DIRECTIVES__", header, guard), false);
	}

	private string EndFile(bool closeGuard = true)
	{
		// Closes the include guard opened by BeginFile.
		if (closeGuard) {
			Writer.Write("#endif\n", false);
		}
		Writer.Flush();
		string text = buffer.ToString();
		// Writer and buffer are released here, so a new BeginFile is required before any further
		// writing.
		if (Writer != null) {
			Writer.Dispose();
			Writer = null;
		}
		buffer = null;
		if (includes.Count > 0) {
			// A second writer renders the include list, and EndFile calls itself with no guard to
			// finish it. includes is cleared first, so the inner call takes the empty branch.
			Writer = new CodeWriter(buffer = new MemoryTextStream(1024L), 100, "  ", FormatOptions.None);
			Writer.NewLine(1);
			foreach (FilePath include in includes) {
				Writer.EnsureNewLine().Write("#include \"", false).Write(include.ToString().Replace("\\", "/"), false).Write("\"", false).NewLine(1);
			}
			includes.Clear();
			text = text.Replace("__INCLUDE_DIRECTIVES__", EndFile(false));
		} else {
			text = text.Replace("__INCLUDE_DIRECTIVES__", "");
		}
		return text;
	}

	private void WriteMembers(string title, IEnumerable<SemanticInfo<MemberEntry>> members, SemanticInfo<ClassSymbol> owner)
	{
		foreach (SemanticInfo<MemberEntry> member in members) {
			// Every member must be a constant, field or function; other roles abort before
			// anything is written.
			switch (member.Stage) {
			case CodeKind.Constant:
			case CodeKind.Field:
			case CodeKind.Function:
				break;
			default:
				throw CreateNotSupported(member.Source);
			}
		}
		WriteSection("Constants", members.Where(member => member.Stage == CodeKind.Constant), owner);
		WriteSection(title, members.Where(member => member.Stage == CodeKind.Field), owner);
		// Entry-point functions are left out. The same lazy sequence is enumerated twice: once for
		// prototypes and once for definitions.
		IEnumerable<SemanticInfo<MemberEntry>> functions = members.Where(member => member.Stage == CodeKind.Function && member.PipelineIndex == 0);
		WriteSection("Prototypes", functions, PrototypeMarker);
		WriteSection("Functions", functions, null);
	}

	private void WriteSection(string title, IEnumerable<SemanticInfo<MemberEntry>> members, object state = null)
	{
		bool first = true;
		foreach (SemanticInfo<MemberEntry> member in members) {
			// The header is written only when the section has at least one member, so empty
			// sections produce no text.
			if (first) {
				first = false;
				WriteSectionHeader(title);
			} else {
				Writer.NewLine(1);
			}
			member.Source.Accept(this, state);
		}
		if (!first) {
			Writer.NewLine(1);
		}
	}

	private void WriteSectionHeader(string title)
	{
		Writer.EnsureNewLine();
		Writer.Write("// -------------------------------------------------------------------------------------------------", false).NewLine(1);
		Writer.Write("// ", false).Write(title, false);
		Writer.Write("// -------------------------------------------------------------------------------------------------", false).NewLine(2);
	}

	private FilePath WriteVariantFile(FilePath entryFile, string suffix, SemanticInfo<MemberEntry> entry)
	{
		// Variant files go in a sibling folder named after RootNode with the suffix added, under
		// the mapping's target name, and keep the entry file's name.
		FilePath directory = RootNode.TrimFromLast('.').AppendSuffix(string.Concat(".", suffix)).Combine(currentMapping.TargetName);
		FilePath baseFile = OutputFile.TrimFromLast('.');
		FilePath file = directory.Combine(baseFile.AppendSuffix(string.Concat(".", entry.Source.Name.DisplayText)).AppendSuffix(extension).Name);
		var text = new CharArrayBuilder(32);
		string registerSuffix;
		if ((registerSuffix = GetRegisterSuffix(suffix)) != null) {
			text.Append(registerSuffix).Append(2);
		}
		string extensionName = extension.Substring(1).ToUpper();
		string stageName;
		// The pipeline index picks a two-letter stage tag; indexes outside 1 to 6 give an empty
		// tag.
		switch (entry.PipelineIndex) {
		case 1:
			stageName = "CS";
			break;
		case 2:
			stageName = "GS";
			break;
		case 3:
			stageName = "PS";
			break;
		case 4:
			stageName = "TP";
			break;
		case 5:
			stageName = "TV";
			break;
		case 6:
			stageName = "VS";
			break;
		default:
			stageName = "";
			break;
		}
		// Defines the stage, the extension name and the extension-plus-suffix macro, then one
		// define per matching import.
		text.Append(string.Concat("#define GX_SHADER_", stageName)).Append(1);
		text.Append("#define GX_").Append(extensionName).Append(1);
		text.Append("#define GX_").Append(extensionName).Append("_").Append(suffix.ToUpper()).Append(1);
		foreach (ImportKey import in GetImports(entry.Source, suffix)) {
			text.Append("#define ").Append(import.Scope).Append(" ").Append(import.Key).Append(1);
		}
		// Finally includes the entry file through a path that climbs two folders and re-enters
		// RootNode.
		text.Append(1).Append("#include \"..\\..\\").Append(RootNode.Name).Append("\\").Append((object)PathExtensions.MakeRelative(entryFile, RootNode, false, true)).Append("\"").Append(1);
		PathExtensions.WriteAllText(file, text.ToString(), null, false);
		return file;
	}

	private void WriteEntryPoint(FilePath file, PrimitiveType owner, OverloadCandidate method, SemanticInfo<MemberEntry> entry, IRuleSetSource attribute)
	{
		BeginFile(file);
		// The entry file includes the program's main file by its bare name, since both share a
		// folder.
		includes.Add(FilePath.Parse(OutputFile.Name));
		string stageName;
		switch (entry.PipelineIndex) {
		case 1:
			stageName = "Compute";
			break;
		case 2:
			stageName = "Geometry";
			break;
		case 3:
			stageName = "Pixel";
			break;
		case 4:
			stageName = "Tessellate Patch";
			break;
		case 5:
			stageName = "Tessellate Vertex";
			break;
		case 6:
			stageName = "Vertex";
			break;
		default:
			stageName = "";
			break;
		}
		WriteSectionHeader(string.Format("{0} Shader '{1}.{2}'", stageName, owner.Name, entry.Source.Name));
		var parameters = method.Parameters;
		// Each stage checks its signature before calling its WriteStage overload. Pixel and vertex
		// entries use the generic checks. Index values outside 1 to 6 write no stage body.
		switch (entry.PipelineIndex) {
		case 1:
			CheckStageKind(method);
			CheckInputs(method);
			WriteStage(new ComputeStage(AttributeArgumentExtensions.ReadIntArgument(attribute, 0), AttributeArgumentExtensions.ReadIntArgument(attribute, 1), AttributeArgumentExtensions.ReadIntArgument(attribute, 2)), method);
			break;
		case 2: {
			CheckStageKind(method);
			// A geometry entry needs exactly two parameters: data, an array of a stage parameter
			// struct, and stream, a STREAM of a stage parameter struct.
			if (parameters.Length != 2) {
				throw CreateNotSupportedWithDetail(method, "Incorrect Geometry Shader signature.");
			}
			if (parameters.GetAt(0).Name.DisplayText != "data" || parameters.GetAt(1).Name.DisplayText != "stream") {
				throw CreateNotSupportedWithDetail(method, "Incorrect Geometry Shader signature.");
			}
			ArrayType input = parameters.GetAt(0).Type as ArrayType;
			if (input == null || !input.ElementType.IsResolved || AttributeArgumentExtensions.WrapAsValue<SymbolNode>(input.ElementType.Symbol).Stage != CodeKind.StageParameters) {
				throw CreateNotSupportedWithDetail(method, "Incorrect Geometry Shader signature.");
			}
			GenericTypeReference stream = parameters.GetAt(1).Type as GenericTypeReference;
			if (stream == null || (stream.Name.ToString() != "STREAM" || stream.TypeArguments.Length != 1 || !stream.TypeArguments.GetAt(0).IsResolved || AttributeArgumentExtensions.WrapAsValue<SymbolNode>(stream.TypeArguments.GetAt(0).Symbol).Stage != CodeKind.StageParameters)) {
				throw CreateNotSupportedWithDetail(method, "Incorrect Geometry Shader signature.");
			}
			WriteStage(new GeometryStage(AttributeArgumentExtensions.ReadIntArgument(attribute, 0), AttributeArgumentExtensions.ReadIntArgument(attribute, 1), AttributeArgumentExtensions.ReadIntArgument(attribute, 2)), method);
			break;
		}
		case 3:
			CheckStageInputs(method);
			CheckEntryPointParams(method);
			WriteStage(new FragmentStage(), method);
			break;
		case 4: {
			CheckEntryPointParams(method);
			ParameterInfo points = parameters.Length == 3 ? parameters.GetAt(0) : null;
			ArrayType pointArray = points?.Type as ArrayType;
			ParameterInfo data = parameters.Length == 3 ? parameters.GetAt(1) : null;
			// A patch entry needs three parameters: points, a positive-direction array of a
			// parameter struct; data, an inout parameter struct; and the exact text int index.
			if (pointArray == null || points.Name.DisplayText != "points" || points.Direction <= 0 || !IsParameterStruct(pointArray.ElementType.Symbol)
				|| data == null || data.Name.DisplayText != "data" || data.Direction != 0 || !IsParameterStruct(data.Type.Symbol)
				|| parameters.GetAt(2).ToString() != "int index") {
				throw CreateNotSupportedWithDetail(method, "Incorrect Tessellate Patch Shader signature.");
			}
			var statements = method.Body.Statements;
			// The body must have at least three statements, and its second must be an if testing
			// index == 0.
			IfStatement indexCheck = statements.Length >= 3 ? statements.GetAt(1) as IfStatement : null;
			if (indexCheck == null || indexCheck.Condition.ToString() != "index == 0") {
				throw CreateNotSupportedWithDetail(method, "Incorrect Tessellate Patch Shader body.");
			}
			WriteStage(new TessControlStage(AttributeArgumentExtensions.ReadIntArgument(attribute, 0), AttributeArgumentExtensions.ReadIntArgument(attribute, 1), AttributeArgumentExtensions.ReadIntArgument(attribute, 2), AttributeArgumentExtensions.ReadIntArgument(attribute, 3), AttributeArgumentExtensions.ReadIntArgument(attribute, 4)), method);
			break;
		}
		case 5: {
			CheckEntryPointParams(method);
			ParameterInfo data = parameters.Length == 3 ? parameters.GetAt(0) : null;
			ParameterInfo points = parameters.Length == 3 ? parameters.GetAt(1) : null;
			ArrayType pointArray = points?.Type as ArrayType;
			// A tessellated vertex entry needs data and points as positive-direction parameter
			// structs, with points as an array, followed by the exact text float3 domain.
			if (data == null || data.Name.DisplayText != "data" || data.Direction <= 0 || !IsParameterStruct(data.Type.Symbol)
				|| pointArray == null || points.Name.DisplayText != "points" || points.Direction <= 0 || !IsParameterStruct(pointArray.ElementType.Symbol)
				|| parameters.GetAt(2).ToString() != "float3 domain") {
				throw CreateNotSupportedWithDetail(method, "Incorrect Tessellate Vertex Shader signature.");
			}
			WriteStage(new TessEvalStage(AttributeArgumentExtensions.ReadIntArgument(attribute, 0), AttributeArgumentExtensions.ReadIntArgument(attribute, 1), AttributeArgumentExtensions.ReadIntArgument(attribute, 2), AttributeArgumentExtensions.ReadIntArgument(attribute, 3)), method);
			break;
		}
		case 6:
			CheckStageInputs(method);
			CheckEntryPointParams(method);
			WriteStage(new VertexStage(), method);
			break;
		}
		// The entry file is written through the same EndFile path as the main file, so its
		// includes are filled in.
		PathExtensions.WriteAllText(PathExtensions.CreateParentDirectory(file), EndFile(true), null, false);
	}

	private void WriteNestedStatement(Statement statement)
	{
		// Single statements are indented one level; blocks are not, because they indent
		// themselves.
		bool indent = !(statement is Block);
		if (indent) {
			Writer.Indent(1);
		}
		statement.Accept(this, null);
		if (indent) {
			Writer.Unindent(1);
		}
	}
}
