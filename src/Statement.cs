using System;

/// <summary>
/// Statement base class used in the parse tree IR.
/// </summary>
/// <remarks>
/// All statements in a function body must inherit from this class.
/// </remarks>
internal abstract class Statement : SymbolNode, IValueHolder<AccessMask>
{
	private AccessMask flags;
	AccessMask IValueHolder<AccessMask>.Value => Flags;

	/// <summary>
	/// Flags set by Attach win; otherwise the parent is asked, so a statement moved to another
	/// parent reports its new role.
	/// </summary>
	public AccessMask Flags => flags != AccessMask.None ? flags : Parent is IStatementFlags owner ? owner.GetFlags(this) : AccessMask.None;

	[Factory]
	public static Statement Create(string text) => (Statement)ParserExtensions.ParseToObject(CodeUnit.Grammar.GetInstance().GetRule("stat"), text);

	public virtual Block ToBlock() => new Block(ArrayUtil2<Statement>.Wrap(this));

	/// <summary>
	/// Stores the flags before attaching, so Flags already reflects them once the parent is set.
	/// </summary>
	public SymbolNode Attach(SymbolNode parent, AccessMask flags)
	{
		this.flags = flags;
		return this.AttachTo(parent);
	}

	/// <summary>
	/// Non-block bodies are indented one level on a new line; Block overrides this to keep braces
	/// at the outer level.
	/// </summary>
	internal virtual void EmitBody(CodeWriter writer, ScopedSettings settings)
	{
		writer.Indent(1).NewLine(1);
		Emit(writer, settings);
		writer.Unindent(1);
	}

	protected Statement()
	{
	}
}
