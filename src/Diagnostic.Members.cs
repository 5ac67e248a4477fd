using System;

internal sealed partial class Diagnostic
{
    /// <summary>
    /// A finding on a model node: Name is the node's source file, Section the full name of the
    /// declaration that holds it, Description the message and Body the source or location text.
    /// </summary>
    internal Diagnostic(ContextBase node, DiagnosticSeverity severity, string message, string body)
    {
        DeferredMember member = node as DeferredMember;
        HeaderNode header = member?.Header;
        DeclarationBase owner = node as DeclarationBase ?? member?.Owner;
        this.Name = header != null && header.Signature.Target != null ? header.Signature.Target.ToString() : "";
        this.Section = owner != null ? owner.FullName.ToString() : "";
        this.Description = message ?? "";
        this.Source = member != null ? member.Scope : default(Point);
        this.Category = severity;
        this.Body = body;
    }

    public DiagnosticSeverity Severity => this.Category;

    public DiagnosticSeverity Kind => this.Category;

    /// <summary>
    /// The two sides an ignore rule (OperatorFilterNode) matches: the project file reads its left
    /// value from the "message" attribute and its right value from the "node" attribute, so Code
    /// is the rule message and Message the full name of the node the finding is on.
    /// </summary>
    public string Code => this.Description;

    public string Message => this.Section;

    public void Print(System.Text.StringBuilder builder, Diagnostic previous)
    {
        AppendTo(builder, previous);
    }

    public bool Equals(Diagnostic other)
    {
        if (other == this) return true;
        if (other == null) return false;
        return this.Category == other.Category && this.Section == other.Section && this.Name == other.Name
            && this.Description == other.Description && this.Body == other.Body && this.Source.Equals(other.Source);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(this.Category, this.Section, this.Name, this.Description, this.Body);
    }
}
