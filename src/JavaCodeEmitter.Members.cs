using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// The classes of the Java emitter: the class, its fields and methods, and what their bodies use.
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
	public override void Visit(ClassSymbol2 e, object context)
	{
		this.WriteType(e, "class ");
	}

	/// <summary>
	/// Writes an interface.
	/// </summary>
	public override void Visit(AnnotatedNode e, object context)
	{
		this.WriteType(e, "interface ");
	}

	/// <summary>
	/// Writes a class or an interface: its head with the types it extends and implements, then its members.
	/// </summary>
	private void WriteType(TypeSymbol2 e, string keyword)
	{
		this.AccessLevel(e);
		this.WriteModifiers(e.Modifiers.Value);
		this.Writer2.WriteText(keyword);
		this.Writer2.WriteText(this.Style.GetClassName(e, false));
		// An interface extends its interfaces; a class extends its base class and implements its interfaces.
		bool isInterface = e is AnnotatedNode;
		this.WriteTypeList(" extends ", e.BaseTypes.Where(t => isInterface || !(t.Reference.Resolved is AnnotatedNode)));
		this.WriteTypeList(" implements ", e.BaseTypes.Where(t => !isInterface && t.Reference.Resolved is AnnotatedNode));
		this.Writer2.EndLine();

		this.Writer2.BeginBraceGroup();
		this.Writer2.Indent();
		bool first = true;
		foreach (Symbol member in e.AttributeLists.SelectMany(section => section.Members))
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

	/// <inheritdoc/>
	public override void Visit(OwnerScope e, object context)
	{
		this.WriteField(e, e.Modifiers.Value, e.CallableRef);
	}

	/// <summary>
	/// Writes a constant as a static final field.
	/// </summary>
	public override void Visit(EmptyMember e, object context)
	{
		this.WriteField(e, Modifiers.Static | Modifiers.Readonly, e.Arguments);
	}

	/// <summary>
	/// Writes a field with the given modifiers and its initial value, if it has one.
	/// </summary>
	private void WriteField(Symbol e, Modifiers flags, ReferenceNode.SingleReference<CallableSymbol> value)
	{
		this.AccessLevel(e);
		this.WriteModifiers(flags);
		this.EmitOptional<LookupResult>(e.Scope4, null);
		this.Writer2.Space();
		this.Writer2.WriteText(this.Style.GetFieldName(e));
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
	public override void Visit(ClassSymbol3 e, object context)
	{
		this.AccessLevel(e);
		this.WriteModifiers(e.Modifiers.Value);
		if (!(e is ConstructorInitializer))
		{
			this.EmitOptional<LookupResult>(e.Scope4, null);
			this.Writer2.Space();
		}
		this.Writer2.WriteText(this.Style.GetFieldName(e));
		this.Writer2.BeginParenGroup();
		this.EmitDelimitedList<ParameterDeclaration>(e.MemberSet, true, null);
		this.Writer2.EndGroup();
		this.WriteBody(e.Attributes2.Target);
	}

	/// <summary>
	/// Writes a property as the accessor methods Get{Name}() and Set{Name}(value), as the C++ writers name them.
	/// </summary>
	public override void Visit(ValueNode2 e, object context)
	{
		if (e.LeftBinding.IsSet)
		{
			this.AccessLevel(e);
			this.WriteModifiers(e.Modifiers.Value);
			this.EmitOptional<LookupResult>(e.Scope4, null);
			this.Writer2.WriteText(" Get" + this.Style.GetFieldName(e) + "()");
			this.WriteBody(e.LeftBinding.Target);
		}
		if (e.RightBinding.IsSet)
		{
			if (e.LeftBinding.IsSet)
				this.Writer2.WriteBlankLines(1);
			this.AccessLevel(e);
			this.WriteModifiers(e.Modifiers.Value);
			this.Writer2.WriteText("void Set" + this.Style.GetFieldName(e) + "(");
			this.EmitOptional<LookupResult>(e.Scope4, null);
			this.Writer2.WriteText(" value)");
			this.WriteBody(e.RightBinding.Target);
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
	public override void Visit(ParameterDeclaration e, object context)
	{
		this.EmitOptional<LookupResult>(e.Type, null);
		this.Writer2.Space();
		this.Writer2.WriteText(this.Style.GetMemberName(e));
	}

	/// <inheritdoc/>
	public override void Visit(TypeReference e, object context)
	{
		// Java names the predefined object and string types Object and String.
		if (e.IsEquivalentTo(WellKnownNames.ObjectName))
			this.Writer2.WriteText("Object");
		else if (e.IsEquivalentTo(WellKnownNames.StringName))
			this.Writer2.WriteText("String");
		else
			this.Writer2.WriteText(NameFormatting.Format<DeclarationBase>(this.Style, e.Reference));
	}

	/// <summary>
	/// Writes an array type: its element type, then "[]".
	/// </summary>
	public override void Visit(ArrayTypeReference e, object context)
	{
		this.EmitOptional<LookupResult>(e.Element, null);
		this.Writer2.WriteText("[]");
	}

	/// <inheritdoc/>
	public override void Visit(TypeArgument e, object context)
	{
		this.Writer2.WriteText(NameFormatting.Format<DeferredMember>(this.Style, e.Argument));
	}

	/// <inheritdoc/>
	public override void Visit(ReturnNode e, object context)
	{
		this.Writer2.WriteText("return");
		if (e.Value.HasValue)
		{
			this.Writer2.Space();
			this.EmitOptional<CallableSymbol>(e.Value, null);
		}
		this.Writer2.WriteText(";");
	}
}
