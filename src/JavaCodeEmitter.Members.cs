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
		this.AccessLevel(e);
		this.WriteModifiers(e.Modifiers.Value);
		this.Writer2.WriteText("class ");
		this.Writer2.WriteText(this.Style.GetClassName(e, false));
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

	/// <inheritdoc/>
	public override void Visit(OwnerScope e, object context)
	{
		this.AccessLevel(e);
		this.WriteModifiers(e.Modifiers.Value);
		this.EmitOptional<LookupResult>(e.Scope4, null);
		this.Writer2.Space();
		this.Writer2.WriteText(this.Style.GetFieldName(e));
		if (e.CallableRef.IsSet)
		{
			this.Writer2.WriteText(" = ");
			this.EmitOptional<CallableSymbol>(e.CallableRef, null);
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
		if (e.Attributes2.Target.IsDocumented.Value)
		{
			this.Writer2.WriteText(";");
		}
		else
		{
			this.Writer2.FlushPending();
			this.EmitOptional<ExceptionDocumentation>(e.Attributes2, null);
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
		this.Writer2.WriteText(NameFormatting.Format<DeclarationBase>(this.Style, e.Reference));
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
