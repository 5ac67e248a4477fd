using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Base of the source code writers: a model visitor that writes through a <see cref="SourceWriter"/>,
/// names declarations through its <see cref="Style"/> and, with <see cref="HasStyle"/> on, writes
/// non-public declarations minified (without line breaks).
/// </summary>
internal abstract class SourceWriterBase : CodeModelVisitor
{
    /// <summary>
    /// Width at which generated lines are wrapped.
    /// </summary>
    public const int LineWidth = 120;

    private SourceWriter writer;
    private readonly GenerationContext context;
    private int minifyDepth;
    private int pauseDepth;
    private int noWrapDepth;

    protected SourceWriterBase(TextWriter output, GenerationContext context)
    {
        writer = new SourceWriter(output, LineWidth);
        this.context = context;
    }

    protected SourceWriter Writer2 => writer;

    /// <summary>
    /// The build target the code is written for; it resolves the native code blocks.
    /// </summary>
    protected GenerationContext NameResolver => context;

    /// <summary>
    /// Gives the names of declarations, fields and members in the written code.
    /// </summary>
    public NameProvider Style { get; set; } = ProjectDefaults.DefaultNamingStyle;

    public Scope Scope { get; set; }

    /// <summary>
    /// Text of the comment that heads every written file; null writes none.
    /// </summary>
    public string Header { get; set; }

    /// <summary>
    /// When set, declarations not visible outside their assembly are written minified.
    /// </summary>
    public bool HasStyle { get; set; }

    /// <summary>
    /// True for a node that is written minified: styling is on and the node is not public or
    /// protected.
    /// </summary>
    protected bool IsStyledNode(ArgumentInfo node)
    {
        return HasStyle && node != null && !node.IsPublic && !node.IsProtected;
    }

    /// <summary>
    /// Starts minified output: line ends are dropped until the matching <see cref="EndMinify"/>.
    /// Calls nest.
    /// </summary>
    protected void BeginMinify()
    {
        if (minifyDepth++ == 0 && pauseDepth == 0)
        {
            writer.FlushPending();
            writer.SuppressWrap = true;
        }
    }

    protected void EndMinify()
    {
        if (minifyDepth == 0)
            return;
        if (--minifyDepth == 0 && pauseDepth == 0)
        {
            writer.SuppressWrap = false;
            writer.EndLine();
        }
    }

    /// <summary>
    /// Lets line ends through inside minified output (comments, preprocessor lines) until
    /// <see cref="ResumeMinify"/>.
    /// </summary>
    protected void PauseMinify()
    {
        if (pauseDepth++ == 0 && minifyDepth > 0)
        {
            writer.SuppressWrap = false;
            writer.FlushPending();
        }
    }

    protected void ResumeMinify()
    {
        if (pauseDepth == 0)
            return;
        if (--pauseDepth == 0 && minifyDepth > 0)
        {
            writer.FlushPending();
            writer.SuppressWrap = true;
        }
    }

    /// <summary>
    /// Keeps the text written until <see cref="EndNoWrap"/> on one line.
    /// </summary>
    protected void BeginNoWrap()
    {
        if (noWrapDepth++ == 0)
            writer.WrapEnabled = false;
    }

    protected void EndNoWrap()
    {
        if (noWrapDepth > 0 && --noWrapDepth == 0)
            writer.WrapEnabled = true;
    }

    /// <summary>
    /// Writes the file header, each line behind the given comment prefix, and a blank line.
    /// </summary>
    protected void WriteHeaderComment(SourceWriter output, string prefix)
    {
        if (Header == null)
            return;
        output.PushPrefix(prefix, false);
        foreach (string line in SourceWriter.SplitLines(Header.TrimEnd()))
        {
            output.WriteText(line);
            output.EndLine();
        }
        output.PopPrefix();
        output.WriteBlankLines(1);
    }

    /// <summary>
    /// Writes a line by itself, as preprocessor directives must stand, even in minified output.
    /// </summary>
    protected void EmitRawLine(string line)
    {
        PauseMinify();
        writer.FlushPending();
        writer.PushPrefix(null, false);
        writer.WriteText(line);
        writer.EndLine();
        writer.PopPrefix();
        ResumeMinify();
    }

    /// <summary>
    /// Writes the documentation comment of a member; the hint tells which part of the member the
    /// comment is for (a getter, a setter), or null for the whole.
    /// </summary>
    protected void EmitUnwrapped(Symbol node, object hint)
    {
        EmitOptional(node.Declarations, hint);
    }

    /// <summary>
    /// Writes statements one after another, each on its own line.
    /// </summary>
    protected void EmitStatements(IEnumerable<Statement2> statements, object state)
    {
        foreach (Statement2 statement in statements)
        {
            writer.FlushPending();
            statement.Accept(this, state);
        }
        writer.FlushPending();
    }

    /// <summary>
    /// Writes a block where the writer stands: its statements, each on its own line, indented
    /// between braces; the caller ends the line after the closing brace.
    /// </summary>
    public override void Visit(ExceptionDocumentation node, object state)
    {
        writer.WriteText("{");
        writer.Indent();
        EmitStatements(node.Children.Where(IsEmittable), null);
        writer.Outdent();
        writer.WriteText("}");
    }

    /// <summary>
    /// Writes the body of a loop or branch: a block as it stands, a single statement indented on
    /// the next line.
    /// </summary>
    protected void EmitEmbeddedStatement(Statement2 body, object state)
    {
        if (body is ExceptionDocumentation)
        {
            body.Accept(this, state);
            return;
        }
        writer.Indent();
        body.Accept(this, state);
        writer.Outdent();
    }

    /// <summary>
    /// Writes the native code region a statement stands for, between its begin and end marker
    /// lines.
    /// </summary>
    protected void EmitGuidTag(IdentifiedNode node, string beginFormat, string endFormat, string fallback)
    {
        EmitGuidElement(node.Identifier.StoredValue, NativeBlockPlacement.Default, beginFormat, endFormat, fallback);
    }

    protected void EmitAll<T>(IEnumerable<T> items) where T : VisitableNode
    {
        foreach (T item in items)
            item.Accept(this, null);
    }

    /// <summary>
    /// Visits the target of a reference; an unset reference writes nothing.
    /// </summary>
    protected void EmitOptional<T>(ReferenceNode.SingleReference<T> reference, object state) where T : VisitableNode
    {
        if (reference.IsDefault)
            return;
        reference.Target.Accept(this, state);
    }

    protected void EmitNode<T>(ReferenceNode.SingleReference<T> reference) where T : VisitableNode
    {
        EmitOptional(reference, null);
    }

    /// <summary>
    /// Visits the items with ", " between them; with breakable set, a line may wrap after a comma.
    /// </summary>
    protected void EmitDelimitedList<T>(IEnumerable<T> items, bool breakable, object state) where T : VisitableNode
    {
        bool first = true;
        foreach (T item in items)
        {
            if (!first)
            {
                writer.WriteText(",");
                writer.Space();
                if (breakable)
                    writer.MarkBreak(1);
            }
            first = false;
            item.Accept(this, state);
        }
    }

    /// <summary>
    /// Writes the children of a documentation node inside an element tag, as in
    /// <c>&lt;b&gt;text&lt;/b&gt;</c>.
    /// </summary>
    protected void EmitAttributes(IEnumerable<FilterNodeBase> children, string tagName)
    {
        writer.WriteText("<" + tagName + ">");
        EmitAll(children);
        writer.WriteText("</" + tagName + ">");
    }

    /// <summary>
    /// Writes the text of a preformatted documentation block inside an element tag, line by line.
    /// </summary>
    protected void EmitTaggedDoc(TextFilterNode node, string tagName)
    {
        writer.FlushPending();
        writer.WriteText("<" + tagName + ">");
        writer.EndLine();
        foreach (string line in SourceWriter.SplitLines(node.Text.RawValue ?? ""))
        {
            writer.WriteText(FormatToken(line, true));
            writer.EndLine();
        }
        writer.WriteText("</" + tagName + ">");
        writer.EndLine();
    }

    public override void Visit(SingleTextNode node, object state)
    {
        writer.WriteText(FormatToken(node.Text.RawValue ?? "", false));
    }

    public override void Visit(TextNode3 node, object state)
    {
        writer.WriteText(FormatToken(node.Text.RawValue ?? "", false));
    }

    /// <summary>
    /// Escapes documentation text for the target language's comments.
    /// </summary>
    protected virtual string FormatToken(string text, bool isElementText = false)
    {
        return text;
    }

    /// <summary>
    /// Escapes the text of a string literal; verbatim literals keep backslashes.
    /// </summary>
    protected virtual string EscapeText(string text, bool verbatim = false)
    {
        if (verbatim)
            return text.Replace("\"", "\"\"");
        return text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
    }

    /// <summary>
    /// The text of a binary operator, the same in C++ and C#.
    /// </summary>
    protected static string GetOperatorText(BinaryOperator op)
    {
        switch (op)
        {
            case BinaryOperator.Add: return "+";
            case BinaryOperator.Subtract: return "-";
            case BinaryOperator.Multiply: return "*";
            case BinaryOperator.Divide: return "/";
            case BinaryOperator.Modulo: return "%";
            case BinaryOperator.ShiftLeft: return "<<";
            case BinaryOperator.ShiftRight: return ">>";
            case BinaryOperator.LessThan: return "<";
            case BinaryOperator.LessThanOrEqual: return "<=";
            case BinaryOperator.GreaterThan: return ">";
            case BinaryOperator.GreaterThanOrEqual: return ">=";
            case BinaryOperator.Equal: return "==";
            case BinaryOperator.NotEqual: return "!=";
            case BinaryOperator.BitwiseAnd: return "&";
            case BinaryOperator.BitwiseXor: return "^";
            case BinaryOperator.BitwiseOr: return "|";
            case BinaryOperator.LogicalAnd: return "&&";
            case BinaryOperator.LogicalOr: return "||";
            default: throw ContextErrors.Unexpected<BinaryOperator>(op);
        }
    }

    /// <summary>
    /// The text of an assignment operator: "=" or a compound one such as "+=".
    /// </summary>
    protected static string GetOperatorText(AssignOperator op)
    {
        switch (op)
        {
            case AssignOperator.Assign: return "=";
            case AssignOperator.Add: return "+=";
            case AssignOperator.Subtract: return "-=";
            case AssignOperator.Multiply: return "*=";
            case AssignOperator.Divide: return "/=";
            case AssignOperator.Modulo: return "%=";
            case AssignOperator.And: return "&=";
            case AssignOperator.Or: return "|=";
            case AssignOperator.ExclusiveOr: return "^=";
            case AssignOperator.LeftShift: return "<<=";
            case AssignOperator.RightShift: return ">>=";
            default: throw ContextErrors.Unexpected<AssignOperator>(op);
        }
    }

    /// <summary>
    /// False for a statement that is not written; the base writes every statement there is.
    /// </summary>
    protected virtual bool IsEmittable(Statement2 statement)
    {
        return statement != null;
    }

    /// <summary>
    /// Opens and closes a block of debug-only code; languages without one write nothing.
    /// </summary>
    protected virtual void OnBlockStart()
    {
    }

    protected virtual void OnBlockEnd()
    {
    }

    protected virtual void WriteDebugStart()
    {
        OnBlockStart();
    }

    protected virtual void WriteDebugEnd()
    {
        OnBlockEnd();
    }

    /// <summary>
    /// Turns a source formatter off and back on around text that must keep its layout; languages
    /// without such markers write nothing.
    /// </summary>
    protected virtual void WriteFormatterOff()
    {
    }

    protected virtual void WriteFormatterOn()
    {
    }

    /// <summary>
    /// Writes the native code block the target holds for an id between a begin and an end marker
    /// line, or the fallback line when the target has none.
    /// </summary>
    protected void EmitGuidElement(Guid id, NativeBlockPlacement kind, string beginFormat, string endFormat, string fallback)
    {
        string text = context == null ? null : context.GetConditionText(id, kind);
        PauseMinify();
        EmitRawLine(string.Format(beginFormat, id.ToString("D")));
        if (string.IsNullOrEmpty(text))
            EmitRawLine(fallback);
        else
            foreach (string line in SourceWriter.SplitLines(text.TrimEnd()))
                EmitRawLine(line);
        EmitRawLine(string.Format(endFormat, id.ToString("D")));
        ResumeMinify();
    }

    protected override void ReleaseResources()
    {
        if (writer != null)
        {
            writer.Dispose();
            writer = null;
        }
        base.ReleaseResources();
    }
}
