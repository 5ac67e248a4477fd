using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// The types of the Java emitter (classes and interfaces), their members, and the statements and expressions of their bodies.
/// </summary>
internal sealed partial class JavaCodeEmitter
{
	/// <summary>
	/// Writes the Java modifiers that follow the access level.
	/// </summary>
	private void WriteModifiers(Modifiers flags)
	{
		if ((flags & Modifiers.Static) != 0)
			this.Writer2.WriteText("static ");
		if ((flags & Modifiers.Abstract) != 0)
			this.Writer2.WriteText("abstract ");
		if ((flags & (Modifiers.Readonly | Modifiers.Sealed)) != 0)
			this.Writer2.WriteText("final ");
	}

	/// <inheritdoc/>
	public override void Visit(ClassSymbol2 node, object context)
	{
		this.WriteType(node, "class ");
	}

	/// <summary>
	/// Writes an interface.
	/// </summary>
	public override void Visit(AnnotatedNode node, object context)
	{
		this.WriteType(node, "interface ");
	}

	/// <summary>
	/// Writes a class or an interface: its head with the types it extends and implements, then its members.
	/// </summary>
	private void WriteType(TypeSymbol2 type, string keyword)
	{
		this.AccessLevel(type);
		this.WriteModifiers(type.Modifiers.Value);
		this.Writer2.WriteText(keyword);
		this.Writer2.WriteText(this.Style.GetClassName(type, false));
		this.WriteAngleList(type.ChildNodes);
		// An interface extends its interfaces; a class extends its base class and implements its interfaces.
		bool isInterface = type is AnnotatedNode;
		this.WriteTypeList(" extends ", type.BaseTypes.Where(t => isInterface || !(t.Reference.Resolved is AnnotatedNode)));
		this.WriteTypeList(" implements ", type.BaseTypes.Where(t => !isInterface && t.Reference.Resolved is AnnotatedNode));
		this.Writer2.EndLine();

		this.Writer2.BeginBraceGroup();
		this.Writer2.Indent();
		bool first = true;
		foreach (Symbol member in type.AttributeLists.SelectMany(section => section.Members))
		{
			// Members stand one blank line apart.
			if (!first)
				this.Writer2.WriteBlankLines(1);
			first = false;
			member.Accept(this, null);
		}
		this.Writer2.Outdent();
		this.Writer2.FlushPending();
		this.Writer2.EndGroup();
		this.Writer2.EndLine();
	}

	/// <summary>
	/// Writes the keyword and the types after it, if there are any.
	/// </summary>
	private void WriteTypeList(string keyword, IEnumerable<TypeReference> types)
	{
		if (!types.Any())
			return;
		this.Writer2.WriteText(keyword);
		this.EmitDelimitedList(types, false, null);
	}

	/// <summary>
	/// Writes type parameters or type arguments in angle brackets, if there are any.
	/// </summary>
	private void WriteAngleList<T>(ItemList<T> items) where T : VisitableNode
	{
		if (items.Count == 0)
			return;
		this.Writer2.BeginAngleGroup();
		this.EmitDelimitedList(items, false, null);
		this.Writer2.EndGroup();
	}

	/// <summary>
	/// Writes a type parameter by its name.
	/// </summary>
	public override void Visit(NamespaceNode2 node, object context)
	{
		this.Writer2.WriteText(node.Label.Value);
	}

	/// <inheritdoc/>
	public override void Visit(OwnerScope node, object context)
	{
		this.WriteField(node, node.Modifiers.Value, node.CallableRef);
	}

	/// <summary>
	/// Writes a constant as a static final field.
	/// </summary>
	public override void Visit(EmptyMember node, object context)
	{
		this.WriteField(node, Modifiers.Static | Modifiers.Readonly, node.Arguments);
	}

	/// <summary>
	/// Writes a field with the given modifiers and its initial value, if it has one.
	/// </summary>
	private void WriteField(Symbol field, Modifiers flags, ReferenceNode.SingleReference<CallableSymbol> value)
	{
		this.AccessLevel(field);
		this.WriteModifiers(flags);
		this.EmitOptional<LookupResult>(field.Scope4, null);
		this.Writer2.Space();
		this.Writer2.WriteText(this.Style.GetFieldName(field));
		if (value.IsSet)
		{
			this.Writer2.WriteText(" = ");
			this.EmitOptional<CallableSymbol>(value, null);
		}
		this.Writer2.WriteText(";");
		this.Writer2.EndLine();
	}

	/// <summary>
	/// Writes a method, or a constructor (without a return type); a member without a body ends with ";".
	/// </summary>
	public override void Visit(ClassSymbol3 node, object context)
	{
		this.AccessLevel(node);
		this.WriteModifiers(node.Modifiers.Value);
		if (node.TypeParameters2.Count > 0)
		{
			this.WriteAngleList(node.TypeParameters2);
			this.Writer2.Space();
		}
		if (!(node is ConstructorInitializer))
		{
			this.EmitOptional<LookupResult>(node.Scope4, null);
			this.Writer2.Space();
		}
		this.Writer2.WriteText(this.Style.GetFieldName(node));
		this.Writer2.BeginParenGroup();
		this.EmitDelimitedList<ParameterDeclaration>(node.MemberSet, true, null);
		this.Writer2.EndGroup();
		ConstructorInitializer constructor = node as ConstructorInitializer;
		if (constructor == null || constructor.Initializer.Value == InitializerKind.None)
		{
			this.WriteBody(node.Attributes2.Target);
			return;
		}
		// Java calls the base constructor (super) or another of its own (this) as the first statement of the body.
		this.Writer2.FlushPending();
		this.Writer2.WriteText("{");
		this.Writer2.Indent();
		this.Writer2.FlushPending();
		this.Writer2.WriteText(constructor.Initializer.Value == InitializerKind.Base ? "super" : "this");
		this.Writer2.BeginParenGroup();
		this.EmitDelimitedList<CallableSymbol>(constructor.BaseArguments, true, null);
		this.Writer2.EndGroup();
		this.Writer2.WriteText(";");
		this.EmitStatements(node.Attributes2.Target.Children.Where(this.IsEmittable), null);
		this.Writer2.Outdent();
		this.Writer2.WriteText("}");
		this.Writer2.EndLine();
	}

	/// <summary>
	/// Writes a property as the accessor methods Get{Name}() and Set{Name}(value), as the C++ writers name them.
	/// </summary>
	public override void Visit(ValueNode2 node, object context)
	{
		if (node.LeftBinding.IsSet)
		{
			this.AccessLevel(node);
			this.WriteModifiers(node.Modifiers.Value);
			this.EmitOptional<LookupResult>(node.Scope4, null);
			this.Writer2.WriteText(" Get" + this.Style.GetFieldName(node) + "()");
			this.WriteBody(node.LeftBinding.Target);
		}
		if (node.RightBinding.IsSet)
		{
			if (node.LeftBinding.IsSet)
				this.Writer2.WriteBlankLines(1);
			this.AccessLevel(node);
			this.WriteModifiers(node.Modifiers.Value);
			this.Writer2.WriteText("void Set" + this.Style.GetFieldName(node) + "(");
			this.EmitOptional<LookupResult>(node.Scope4, null);
			this.Writer2.WriteText(" value)");
			this.WriteBody(node.RightBinding.Target);
		}
	}

	/// <summary>
	/// Writes the body of a method or accessor on the lines below its head; one without a body ends with ";".
	/// </summary>
	private void WriteBody(ExceptionDocumentation body)
	{
		if (body.IsDocumented.Value)
		{
			this.Writer2.WriteText(";");
		}
		else
		{
			this.Writer2.FlushPending();
			body.Accept(this, null);
		}
		this.Writer2.EndLine();
	}

	/// <inheritdoc/>
	public override void Visit(ParameterDeclaration node, object context)
	{
		this.EmitOptional<LookupResult>(node.Type, null);
		this.Writer2.Space();
		this.Writer2.WriteText(this.Style.GetMemberName(node));
	}

	/// <inheritdoc/>
	public override void Visit(TypeReference node, object context)
	{
		// A type parameter is written by its name, its type arguments follow in angle brackets.
		// Java names the predefined object and string types Object and String.
		if (node.IsGenericParameter)
			this.Writer2.WriteText((string)node.Reference.Target);
		else if (node.IsEquivalentTo(WellKnownNames.ObjectName))
			this.Writer2.WriteText("Object");
		else if (node.IsEquivalentTo(WellKnownNames.StringName))
			this.Writer2.WriteText("String");
		else
			this.Writer2.WriteText(NameFormatting.Format<DeclarationBase>(this.Style, node.Reference));
		this.WriteAngleList(node.Elements);
	}

	/// <summary>
	/// Writes an array type: its element type, then "[]".
	/// </summary>
	public override void Visit(ArrayTypeReference node, object context)
	{
		this.EmitOptional<LookupResult>(node.Element, null);
		this.Writer2.WriteText("[]");
	}

	/// <summary>
	/// Writes a simple name; a property by its accessor; a called name's type arguments before it,
	/// after "this." or its type, as Java's explicit type arguments need a qualifier.
	/// </summary>
	public override void Visit(TypeArgument node, object context)
	{
		if (node.Arguments.Count > 0)
		{
			this.Writer2.WriteText(node.Callee.IsStatic ? NameFormatting.Format(this.Style, node.Callee.RequiredOwner) + "." : "this.");
			this.WriteAngleList(node.Arguments);
		}
		this.Writer2.WriteText(GetAccessName(node, NameFormatting.Format<DeferredMember>(this.Style, node.Argument)));
	}

	/// <inheritdoc/>
	public override void Visit(ReturnNode node, object context)
	{
		this.Writer2.WriteText("return");
		if (node.Value.HasValue)
		{
			this.Writer2.Space();
			this.EmitOptional<CallableSymbol>(node.Value, null);
		}
		this.Writer2.WriteText(";");
	}

	/// <summary>
	/// The text of each unary operator, in the order of <see cref="UnaryOperator"/>.
	/// </summary>
	private static readonly string[] UnaryOperatorTexts = { "-", "+", "!", "~", "++", "--", "++", "--" };

	/// <summary>
	/// Writes the body of a loop or branch on the lines below its head.
	/// </summary>
	private void EmitBody(Statement2 body)
	{
		this.Writer2.FlushPending();
		this.EmitEmbeddedStatement(body, null);
	}

	/// <summary>
	/// Writes a statement head, its parenthesized condition and its body.
	/// </summary>
	private void EmitConditional(string keyword, ReferenceNode.SingleReference<CallableSymbol> condition, Statement2 body)
	{
		this.Writer2.WriteText(keyword);
		this.Writer2.BeginParenGroup();
		this.EmitOptional<CallableSymbol>(condition, null);
		this.Writer2.EndGroup();
		this.EmitBody(body);
	}

	/// <inheritdoc/>
	public override void Visit(ReferenceNode2 node, object context)
	{
		this.EmitOptional<CallableSymbol>(node.TargetRef, null);
		this.Writer2.WriteText(";");
	}

	/// <summary>
	/// Writes a local variable and its initial value, if it has one.
	/// </summary>
	public override void Visit(PairNode3 node, object context)
	{
		this.EmitOptional<ParameterDeclaration>(node.Second, null);
		if (node.First.HasValue)
		{
			this.Writer2.WriteText(" = ");
			this.EmitOptional<CallableSymbol>(node.First, null);
		}
		this.Writer2.WriteText(";");
	}

	/// <summary>
	/// Writes an if statement; an else branch that is an if statement follows "else" on its line.
	/// </summary>
	public override void Visit(ConditionNode node, object context)
	{
		this.EmitConditional("if ", node.Receiver, node.Expression.Value);
		if (!node.Alternative.HasValue)
			return;
		this.Writer2.FlushPending();
		this.Writer2.WriteText("else");
		if (node.Alternative.Value is ConditionNode)
		{
			this.Writer2.Space();
			node.Alternative.Value.Accept(this, null);
		}
		else
		{
			this.EmitBody(node.Alternative.Value);
		}
	}

	/// <summary>
	/// Writes a for loop: the loop variable with its initial value, the condition, the increments.
	/// </summary>
	public override void Visit(BranchNode node, object context)
	{
		this.Writer2.WriteText("for ");
		this.Writer2.BeginParenGroup();
		this.EmitOptional<ParameterDeclaration>(node.Guard, null);
		if (node.Else.HasValue)
		{
			this.Writer2.WriteText(" = ");
			this.EmitOptional<CallableSymbol>(node.Else, null);
		}
		this.Writer2.WriteText("; ");
		this.EmitOptional<CallableSymbol>(node.Then, null);
		this.Writer2.WriteText("; ");
		this.EmitDelimitedList<CallableSymbol>(node.Candidates, false, null);
		this.Writer2.EndGroup();
		this.EmitBody(node.Condition.Value);
	}

	/// <summary>
	/// Writes a foreach loop as Java's for (T v : items).
	/// </summary>
	public override void Visit(CompositeNode node, object context)
	{
		this.Writer2.WriteText("for ");
		this.Writer2.BeginParenGroup();
		this.EmitOptional<ParameterDeclaration>(node.Argument, null);
		this.Writer2.WriteText(" : ");
		this.EmitOptional<CallableSymbol>(node.Callee, null);
		this.Writer2.EndGroup();
		this.EmitBody(node.Body.Value);
	}

	/// <inheritdoc/>
	public override void Visit(BlockContainer node, object context)
	{
		this.EmitConditional("while ", node.Statements, node.Body.Value);
	}

	/// <summary>
	/// Writes a do loop; "while" and the condition follow the body on a line of their own.
	/// </summary>
	public override void Visit(PairNode2 node, object context)
	{
		this.Writer2.WriteText("do");
		this.EmitBody(node.Statement.Value);
		this.Writer2.FlushPending();
		this.Writer2.WriteText("while ");
		this.Writer2.BeginParenGroup();
		this.EmitOptional<CallableSymbol>(node.Expression, null);
		this.Writer2.EndGroup();
		this.Writer2.WriteText(";");
	}

	/// <inheritdoc/>
	public override void Visit(SwitchNode node, object context)
	{
		this.Writer2.WriteText("switch ");
		this.Writer2.BeginParenGroup();
		this.EmitOptional<CallableSymbol>(node.Selector, null);
		this.Writer2.EndGroup();
		this.Writer2.FlushPending();
		this.Writer2.WriteText("{");
		this.Writer2.Indent();
		this.EmitAll<SwitchSection>(node.Sections);
		this.Writer2.Outdent();
		this.Writer2.WriteText("}");
	}

	/// <summary>
	/// Writes the labels of a switch section, each on its own line, then its statements indented below them.
	/// </summary>
	public override void Visit(SwitchSection node, object context)
	{
		this.EmitAll<CaseLabel>(node.Labels);
		this.Writer2.Indent();
		this.EmitStatements(node.Statements, null);
		this.Writer2.Outdent();
	}

	/// <summary>
	/// Writes a case label; one without a value is the default label.
	/// </summary>
	public override void Visit(CaseLabel node, object context)
	{
		this.Writer2.FlushPending();
		if (node.Value.HasValue)
		{
			this.Writer2.WriteText("case ");
			this.EmitOptional<CallableSymbol>(node.Value, null);
			this.Writer2.WriteText(":");
		}
		else
		{
			this.Writer2.WriteText("default:");
		}
	}

	/// <summary>
	/// Writes a break statement.
	/// </summary>
	public override void Visit(EmptyNode2 node, object context)
	{
		this.Writer2.WriteText("break;");
	}

	/// <summary>
	/// Writes a continue statement.
	/// </summary>
	public override void Visit(EmptyNode3 node, object context)
	{
		this.Writer2.WriteText("continue;");
	}

	/// <summary>
	/// Writes a throw statement; one without a value throws the variable of the catch it stands in again.
	/// </summary>
	public override void Visit(lv node, object context)
	{
		this.Writer2.WriteText("throw");
		this.Writer2.Space();
		if (node.Value.HasValue)
			this.EmitOptional<CallableSymbol>(node.Value, null);
		else
			this.Writer2.WriteText(this.caught);
		this.Writer2.WriteText(";");
	}

	/// <summary>
	/// The name of the variable of the catch being written, or null outside a catch.
	/// </summary>
	private string caught;

	/// <summary>
	/// Writes a try statement with its catch and finally blocks, each keyword on a line of its own.
	/// </summary>
	public override void Visit(TryNode node, object context)
	{
		this.Writer2.WriteText("try");
		this.EmitBody(node.TryBody.Value);
		if (node.CatchBody.HasValue)
		{
			// Java names every catch variable; one without a name gets the name of the catch around it (or e)
			// followed by "$", which no C# name has.
			string outer = this.caught;
			ParameterDeclaration variable = node.CatchVariable.Value;
			this.caught = variable.Name.HasValue ? this.Style.GetMemberName(variable) : (outer ?? "e") + "$";
			this.Writer2.FlushPending();
			this.Writer2.WriteText("catch ");
			this.Writer2.BeginParenGroup();
			this.EmitOptional<LookupResult>(variable.Type, null);
			this.Writer2.WriteText(" " + this.caught);
			this.Writer2.EndGroup();
			this.EmitBody(node.CatchBody.Value);
			this.caught = outer;
		}
		if (node.FinallyBody.HasValue)
		{
			this.Writer2.FlushPending();
			this.Writer2.WriteText("finally");
			this.EmitBody(node.FinallyBody.Value);
		}
	}

	/// <summary>
	/// Writes a comment line.
	/// </summary>
	public override void Visit(NamedNode node, object context)
	{
		this.Writer2.WriteText("// " + node.Name.Value);
	}

	/// <summary>
	/// Writes this; every other expression is written by the visit of its own kind.
	/// </summary>
	public override void Visit(CallableSymbol node, object context)
	{
		if (node is ThisExpression)
			this.Writer2.WriteText("this");
	}

	/// <summary>
	/// Writes a binary operation, the operator between its operands; parentheses are nodes of their own.
	/// </summary>
	public override void Visit(BinaryExpression2 node, object context)
	{
		this.EmitOptional<CallableSymbol>(node.Left, null);
		this.Writer2.WriteText(" " + GetOperatorText(node.Operator.Value) + " ");
		this.EmitOptional<CallableSymbol>(node.Right, null);
	}

	/// <summary>
	/// Writes an assignment; that of a property as the call of its setter, with the getter's value for a compound one.
	/// </summary>
	public override void Visit(MaxSizeExpression node, object context)
	{
		this.EmitOptional<CallableSymbol>(node.Rank, null);
		bool setter = IsSetterCall(node.Rank.Value);
		if (setter && node.Sizes.Value != AssignOperator.Assign)
		{
			this.WriteSetterValue(node.Rank.Value, GetOperatorText(node.Sizes.Value).TrimEnd('='), node.Bound.Value);
			return;
		}
		if (setter)
			this.Writer2.BeginParenGroup();
		else
			this.Writer2.WriteText(" " + GetOperatorText(node.Sizes.Value) + " ");
		this.EmitOptional<CallableSymbol>(node.Bound, null);
		if (setter)
			this.Writer2.EndGroup();
	}

	/// <summary>
	/// The name by which a body uses a member: a property is declared as its accessor methods, so it
	/// is assigned through Set{Name}, to which the assignment passes the value, and read through Get{Name}().
	/// </summary>
	private string GetAccessName(CallableSymbol call, string name)
	{
		if (!(call.Owner2 is ValueNode2))
			return name;
		return IsSetterCall(call) && call != this.rereadProperty ? "Set" + name : "Get" + name + "()";
	}

	/// <summary>
	/// True for a property that an assignment, an increment or a decrement sets: it is written as the setter's call.
	/// </summary>
	private static bool IsSetterCall(CallableSymbol target)
	{
		return (target.IsExported || target.Parent is PropertyAccessor unary && unary.AccessorKind.Value >= UnaryOperator.PreIncrement) && target.Owner2 is ValueNode2;
	}

	/// <summary>
	/// The property that <see cref="WriteSetterValue"/> writes again, read through its getter.
	/// </summary>
	private CallableSymbol rereadProperty;

	/// <summary>
	/// Writes, in parentheses, the value that a compound assignment, an increment or a decrement passes to the setter of
	/// <paramref name="property"/>: its getter's value, the operator, then the operand (in parentheses where it binds more
	/// loosely) or, for none, 1. Size += 3 is written SetSize(GetSize() + 3), Size++ SetSize(GetSize() + 1).
	/// </summary>
	private void WriteSetterValue(CallableSymbol property, string operatorText, CallableSymbol operand)
	{
		this.Writer2.BeginParenGroup();
		this.rereadProperty = property;
		property.Accept(this, null);
		this.rereadProperty = null;
		this.Writer2.WriteText(" " + operatorText + " ");
		bool parenthesize = operand is BinaryExpression2 || operand is TernaryOperation || operand is MaxSizeExpression || operand is ForwardingSymbol;
		if (parenthesize)
			this.Writer2.BeginParenGroup();
		if (operand == null)
			this.Writer2.WriteText("1");
		else
			operand.Accept(this, null);
		if (parenthesize)
			this.Writer2.EndGroup();
		this.Writer2.EndGroup();
	}

	/// <summary>
	/// Writes an expression in the parentheses its place needs.
	/// </summary>
	public override void Visit(Forwarder node, object context)
	{
		this.Writer2.BeginParenGroup();
		this.EmitOptional<CallableSymbol>(node.Target, null);
		this.Writer2.EndGroup();
	}

	/// <summary>
	/// Writes a call: the called member and its arguments.
	/// </summary>
	public override void Visit(MemberGroup2 node, object context)
	{
		this.EmitOptional<CallableSymbol>(node.Members, null);
		this.Writer2.BeginParenGroup();
		this.EmitDelimitedList<CallableSymbol>(node.Children, true, null);
		this.Writer2.EndGroup();
	}

	/// <summary>
	/// Writes a member access: the qualifier, ".", a called member's type arguments, the member's name (a property's accessor).
	/// </summary>
	public override void Visit(NamedReference node, object context)
	{
		this.EmitOptional<CallableSymbol>(node.Qualifier, null);
		this.Writer2.WriteText(".");
		this.WriteAngleList(node.MemberArguments);
		this.Writer2.WriteText(GetAccessName(node, NameFormatting.Format<Symbol>(this.Style, node.namedMembers)));
	}

	/// <summary>
	/// Writes the condition, then the value when it is true (ElsePart, as the converter fills it), then the value when it is false.
	/// </summary>
	public override void Visit(TernaryOperation node, object context)
	{
		this.EmitOptional<CallableSymbol>(node.Condition, null);
		this.Writer2.WriteText(" ? ");
		this.EmitOptional<CallableSymbol>(node.ElsePart, null);
		this.Writer2.WriteText(" : ");
		this.EmitOptional<CallableSymbol>(node.ThenPart, null);
	}

	/// <summary>
	/// Writes a cast: the type in parentheses, then the value.
	/// </summary>
	public override void Visit(ReferenceExpression node, object context)
	{
		this.Writer2.BeginParenGroup();
		this.EmitOptional<LookupResult>(node.Reference, null);
		this.Writer2.EndGroup();
		this.Writer2.Space();
		this.EmitOptional<CallableSymbol>(node.Inner, null);
	}

	/// <summary>
	/// Writes an as operation as Java's (x instanceof T ? (T) x : null).
	/// </summary>
	public override void Visit(WrappedExpression node, object context)
	{
		this.Writer2.BeginParenGroup();
		this.EmitOptional<CallableSymbol>(node.Inner, null);
		this.Writer2.WriteText(" instanceof ");
		this.EmitOptional<LookupResult>(node.Reference, null);
		this.Writer2.WriteText(" ? (");
		this.EmitOptional<LookupResult>(node.Reference, null);
		this.Writer2.WriteText(") ");
		this.EmitOptional<CallableSymbol>(node.Inner, null);
		this.Writer2.WriteText(" : null");
		this.Writer2.EndGroup();
	}

	/// <summary>
	/// Writes the default value of a type: false for boolean, a cast of zero for the other primitive types, null for the rest.
	/// </summary>
	public override void Visit(LeafNode node, object context)
	{
		LookupResult type = node.Reference.Value;
		if (type.IsPrimitive(PrimitiveKind.Bool))
		{
			this.Writer2.WriteText("false");
		}
		else if (type is Defaults)
		{
			this.Writer2.BeginParenGroup();
			type.Accept(this, null);
			this.Writer2.EndGroup();
			this.Writer2.WriteText(" 0");
		}
		else
		{
			this.Writer2.WriteText("null");
		}
	}

	/// <summary>
	/// Writes a unary operation; an increment or decrement after its operand is written after it, that of a property as
	/// its setter's call.
	/// </summary>
	public override void Visit(PropertyAccessor node, object context)
	{
		string text = UnaryOperatorTexts[(int)node.AccessorKind.Value];
		if (IsSetterCall(node.Value.Value))
		{
			node.Value.Value.Accept(this, null);
			this.WriteSetterValue(node.Value.Value, text.Substring(1), null);
			return;
		}
		if (!node.IsSetterOrInit)
			this.Writer2.WriteText(text);
		this.EmitOptional<CallableSymbol>(node.Value, null);
		if (node.IsSetterOrInit)
			this.Writer2.WriteText(text);
	}

	/// <summary>
	/// Writes an indexing: the array (the right operand), then the index (the left operand) in brackets.
	/// </summary>
	public override void Visit(BinaryOperation node, object context)
	{
		this.EmitOptional<CallableSymbol>(node.RightOperand, null);
		this.Writer2.BeginBracketGroup();
		this.EmitOptional<CallableSymbol>(node.LeftOperand, null);
		this.Writer2.EndGroup();
	}

	/// <summary>
	/// Writes the creation of an object: new T(arguments).
	/// </summary>
	public override void Visit(OverloadSet3 node, object context)
	{
		this.Writer2.WriteText("new ");
		this.EmitOptional<TypeReference>(node.Source, null);
		this.Writer2.BeginParenGroup();
		this.EmitDelimitedList<CallableSymbol>(node.Alternatives, true, null);
		this.Writer2.EndGroup();
	}

	/// <summary>
	/// Writes the creation of an array: new T[length] with a "[]" for each further rank, or new T[] { items }.
	/// </summary>
	public override void Visit(CompositeExpression node, object context)
	{
		this.Writer2.WriteText("new ");
		this.EmitOptional<LookupResult>(node.Result, null);
		if (node.Receiver.HasValue)
		{
			this.Writer2.BeginBracketGroup();
			this.EmitOptional<CallableSymbol>(node.Receiver, null);
			this.Writer2.EndGroup();
			for (int i = 0; i < node.Position.Value; i++)
				this.Writer2.WriteText("[]");
		}
		else
		{
			this.Writer2.WriteText("[] { ");
			this.EmitDelimitedList<CallableSymbol>(node.Arguments, true, null);
			this.Writer2.WriteText(" }");
		}
	}

	/// <summary>
	/// Writes a literal.
	/// </summary>
	public override void Visit(ReferenceLeaf node, object context)
	{
		this.EmitOptional<ReferenceBase>(node.target, null);
	}

	/// <summary>
	/// Writes an integer literal; a long one gets the L suffix.
	/// </summary>
	public override void Visit(ModifierNode node, object context)
	{
		this.Writer2.WriteText(node.Timestamp.Value.ToString(CultureInfo.InvariantCulture) + (node.IsStatic.Value ? "L" : ""));
	}

	/// <summary>
	/// Writes a real literal in invariant round-trip form; a whole number gets ".0" and a float the f suffix.
	/// </summary>
	public override void Visit(RealLiteralNode node, object context)
	{
		string text = node.IsDouble.Value ? node.Value.Value.ToString("R", CultureInfo.InvariantCulture) : ((float)node.Value.Value).ToString("R", CultureInfo.InvariantCulture);
		if (text.IndexOfAny(new[] { '.', 'E' }) < 0)
			text += ".0";
		this.Writer2.WriteText(node.IsDouble.Value ? text : text + "f");
	}

	/// <summary>
	/// Writes a string literal; its text is stored escaped.
	/// </summary>
	public override void Visit(StringLiteralNode node, object context)
	{
		this.Writer2.WriteText("\"" + node.Text.Value + "\"");
	}

	/// <summary>
	/// Writes a char literal; its text is stored escaped.
	/// </summary>
	public override void Visit(NameHolder node, object context)
	{
		this.Writer2.WriteText("'" + node.Names.Value + "'");
	}

	/// <inheritdoc/>
	public override void Visit(BoolFlagNode node, object context)
	{
		this.Writer2.WriteText(node.Enabled.Value ? "true" : "false");
	}

	/// <summary>
	/// Writes the null literal.
	/// </summary>
	public override void Visit(EmptyNode4 node, object context)
	{
		this.Writer2.WriteText("null");
	}
}
