/*
 * Translates a declaration tree into Java source through visitor overrides that write to Writer2.
 * A declaration writes a header comment and a package line, then its implements list; enumerations
 * become Java enums with an int value field and a constructor. Documentation nodes become a
 * Javadoc block whose lines carry a " * " prefix. The insert_open_p flag is shared by the
 * documentation visitors and decides whether the next inline element first gets a <p> tag.
 */
using System.IO;

/// <summary>
/// A code generator which translates a declaration hierarchy to Java.
/// </summary>
internal sealed partial class JavaCodeEmitter : SourceWriterBase
{
	/// <summary>
	/// Set after a paragraph or a name lookup finishes. Cleared when a Javadoc block or pre block
	/// starts, and by OpenPrag when it writes the tag.
	/// </summary>
	private bool insert_open_p;

	/// <summary>
	/// Initializes a new <see cref="JavaCodeEmitter"/> instance.
	/// </summary>
	/// <param name="writer">The output stream.</param>
	/// <param name="context">The context to generate with.</param>
	internal JavaCodeEmitter(TextWriter writer, GenerationContext context) :
		base(writer, context)
	{

	}

	/// <summary>
	/// Writes the access level given by the specified symbol to the output stream.
	/// </summary>
	/// <param name="sc">The symbol whose access level will be written.</param>
	private void AccessLevel(ArgumentInfo sc)
	{
		if (sc.IsPublic)
		{
			this.Writer2.WriteText("public ");
			return;
		}

		if (sc.IsProtected)
		{
			this.Writer2.WriteText("public ");
			return;
		}

		// Internal symbols get no modifier, which gives package access in Java; any other symbol
		// that is neither public nor protected becomes private.
		if (!sc.IsInternal)
		{
			this.Writer2.WriteText("private ");
		}
	}

	#region Type Tokens

	/// <inheritdoc/>
	public override void Visit(ForwardingSymbol node, object context)
	{
		this.EmitOptional<CallableSymbol>(node.Inner, null);
		this.Writer2.WriteText(" instanceof ");
		this.EmitOptional<LookupResult>(node.TypeMap, null);
	}

	/// <inheritdoc/>
	public override void Visit(Defaults node, object context)
	{
		// Nil maps to void; any kind not listed throws, so no unknown type name is written.
		switch (node.Type.Value)
		{
			case PrimitiveKind.Bool:
				this.Writer2.WriteText("boolean");
				break;
			case PrimitiveKind.Char:
				this.Writer2.WriteText("char");
				break;
			case PrimitiveKind.Real64:
				this.Writer2.WriteText("double");
				break;
			case PrimitiveKind.Real32:
				this.Writer2.WriteText("float");
				break;
			case PrimitiveKind.Int32:
				this.Writer2.WriteText("int");
				break;
			case PrimitiveKind.Int64:
				this.Writer2.WriteText("long");
				break;
			case PrimitiveKind.Int8:
				this.Writer2.WriteText("byte");
				break;
			case PrimitiveKind.Int16:
				this.Writer2.WriteText("short");
				break;
			case PrimitiveKind.Nil:
				this.Writer2.WriteText("void");
				break;

			default:
				throw ContextErrors.UnknownValue(node.Type.Value);
		}
	}

	#endregion
	#region Enumerations

	/// <inheritdoc/>
	public override void Visit(OverloadSet2 node, object context)
	{
		this.AccessLevel(node);

		this.Writer2.WriteText("enum ");

		string name = this.Style.GetClassName(node, false);
		this.Writer2.WriteText(name);
		this.Writer2.Space();
		this.Writer2.EndLine();

		this.Writer2.BeginBraceGroup();
		this.Writer2.Indent();
		// Java requires an enum's constants before its other members, so they are written before
		// the value field and the constructor.
		this.VisitAll<ConstantExpression>(node.Overloads, null);

		this.Writer2.WriteText("public final int value;");
		this.Writer2.EndLine();
		this.Writer2.EndLine();

		// For an enum named Color this writes "Color(int value) { this.value = value; }", the
		// constructor that each constant such as RED(2) calls.
		this.Writer2.WriteText(name + "(int value) { this.value = value; }");
		this.Writer2.EndLine();

		this.Writer2.Outdent();
		this.Writer2.FlushPending();
		this.Writer2.EndGroup();
		this.Writer2.EndLine();
	}

	/// <inheritdoc/>
	public override void Visit(ConstantExpression node, object context)
	{
		this.Writer2.WriteText(this.Style.GetFieldName(node));
		this.Writer2.BeginParenGroup();
		// For a constant RED with value 2 this writes "RED(2)," or "RED(2);" when it is the last
		// constant, closing the list as Java needs.
		this.Writer2.WriteText(node.IntValue.Value.ToString());
		this.Writer2.EndGroup();

		this.Writer2.WriteText(ObjectTreeUtil.IsLast(node, null) ? ";" : ",");
		this.Writer2.EndLine();
		this.Writer2.EndLine();
	}

	#endregion
	#region Declarations

	/// <inheritdoc/>
	public override void Visit(Symbol node, object context)
	{
		this.EmitNode(node.Declarations);
	}

	/// <inheritdoc/>
	public override void Visit(DeclarationBase node, object context)
	{
		this.PauseMinify();
		// The header comment is written with minifying paused, and each of its lines starts with
		// "// ".
		this.WriteHeaderComment(this.Writer2, "// ");
		this.ResumeMinify();

		this.Writer2.WriteText("package ");
		// A unit named My.Lib gives "package my.lib;", the same lowercased value JavaGenerator2
		// uses for the folder path.
		this.Writer2.WriteText(node.ContainingType.Unit.Name.GetFullName().ToString().ToLowerInvariant());
		this.Writer2.WriteText(";");
		this.Writer2.EndLine();
		this.Writer2.EndLine();

		this.EmitNode(node.ImplementsList);
	}

	#endregion
	#region Documentation

	/// <inheritdoc/>
	protected override string FormatToken(string text, bool isElementText = false)
	{
		// & is replaced first, so the & produced by escaping < is not escaped again; "a<b" becomes
		// "a&lt;b".
		return text.Replace("&", "&amp;").Replace("<", "&lt;");
	}

	/// <inheritdoc/>
	public override void Visit(TextFilterNode node, object context)
	{
		this.EmitTaggedDoc(node, "pre");
		this.insert_open_p = false;
	}

	/// <inheritdoc/>
	public override void Visit(FilterGroupNode node, object context)
	{
		if (node.IsUnset)
		{
			return;
		}

		this.Writer2.WriteText("/**");
		// Every line of the block starts with " * " until PopPrefix; the flag is cleared so the
		// first paragraph gets no <p>.
		this.Writer2.PushPrefix(" * ", false);
		this.Writer2.EndLine();
		this.insert_open_p = false;

		// Secondary nodes are written before the Primary items.
		this.VisitAll<SingleChildNode>(node.Secondary, null);

		if (node.Primary.HasItems)
		{
			this.EmitAll<SingleChildNode>(node.Primary);
		}

		this.Writer2.FlushPending();
		this.Writer2.PopPrefix();

		this.Writer2.WriteText(" */");
		this.Writer2.EndLine();
	}

	/// <inheritdoc/>
	public override void Visit(MemberSourceNode node, object context)
	{

	}

	/// <inheritdoc/>
	public override void Visit(TextStyleNode node, object context)
	{
		this.OpenPrag();

		string tagName;

		switch (node.Style.Value)
		{
			case TextStyle.Monospaced:
				tagName = "code";
				break;
			case TextStyle.Bold:
				tagName = "b";
				break;
			case TextStyle.Italic:
				tagName = "i";
				break;
			case TextStyle.Underline:
				tagName = "u";
				break;

			default:
				throw ContextErrors.UnknownValue(node.Style.Value);
		}

		// Bold, for example, is written inside b tags.
		this.EmitAttributes(node.Child, tagName);
	}

	/// <inheritdoc/>
	public override void Visit(EmptyNode node, object context)
	{
		this.OpenPrag();
		this.Writer2.Write("<br>");
	}

	/// <inheritdoc/>
	public override void Visit(ContextNode node, object context)
	{

	}

	/// <inheritdoc/>
	public override void Visit(ScopeNode node, object context)
	{

	}

	/// <inheritdoc/>
	public override void Visit(SingleChildNode node, object context)
	{
		// Once a paragraph's children are written, the next inline node opens a new paragraph.
		this.EmitAll<FilterNodeBase>(node.Child);
		this.insert_open_p = true;
	}

	/// <inheritdoc/>
	public override void Visit(NamedItemNode node, object context)
	{

	}

	/// <inheritdoc/>
	public override void Visit(NameLookupNode node, object context)
	{
		this.OpenPrag();
		this.Writer2.WriteFormat("<i>{0}</i>", node.Lookup.Name);
		this.insert_open_p = true;
	}

	/// <inheritdoc/>
	public override void Visit(PairNode node, object context)
	{

	}

	/// <inheritdoc/>
	public override void Visit(TypeLookupNode node, object context)
	{

	}

	/// <inheritdoc/>
	public override void Visit(TypeFilterNode node, object context)
	{
		this.OpenPrag();
	}

	/// <inheritdoc/>
	public override void Visit(SingleTextNode node, object context)
	{
		// A pending <p> is written before the base class writes the text.
		this.OpenPrag();
		base.Visit(node, context);
	}

	/// <inheritdoc/>
	public override void Visit(DefaultNode node, object context)
	{
		this.OpenPrag();
		base.Visit(node, context);
	}

	/// <inheritdoc/>
	public override void Visit(TextNode3 node, object context)
	{
		this.OpenPrag();
		base.Visit(node, context);
	}

	/// <summary>
	/// Writes the &lt;p&gt;, if neccessary.
	/// </summary>
	private void OpenPrag()
	{
		// Does nothing unless a paragraph has ended since the last tag.
		if (!this.insert_open_p)
		{
			return;
		}

		// Clearing the flag first lets consecutive inline nodes of one paragraph share a single
		// <p>, which FlushPending places at the start of a fresh line.
		this.insert_open_p = false;

		this.Writer2.FlushPending();
		this.Writer2.Write("<p>");
	}

	#endregion
	#region Expressions

	/// <inheritdoc/>
	public override void Visit(LazyEvaluatedExpression node, object context)
	{
		this.Writer2.WriteText("super");
	}

	#endregion
}
