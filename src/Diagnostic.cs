/*
 * Diagnostic holds one reported item, orders items by severity, section, name and description, and
 * renders them as grouped text. AppendTo compares each item with the one written before it, so
 * headers are printed only when a value changes. Groups stay together only when items arrive in
 * CompareTo order.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Build.Framework;
using static System.StringComparison;

internal sealed partial class Diagnostic : IEquatable<Diagnostic>, IComparable<Diagnostic>
{
    public readonly string Name;
    public readonly string Section;
    public readonly string Description;
    public readonly Point Source;
    public readonly DiagnosticSeverity Category;
    public readonly string Body;

    /// <summary>
    /// Body and Source take no part in ordering, so items differing only there compare as 0.
    /// </summary>
    public int CompareTo(Diagnostic other)
    {
        int cmp;
        if ((cmp = this.Category.CompareTo(other.Category)) != 0) return cmp;
        if ((cmp = this.Section.CompareTo(other.Section)) != 0) return cmp;
        if ((cmp = this.Name.CompareTo(other.Name)) != 0) return cmp;
        if ((cmp = this.Description.CompareTo(other.Description)) != 0) return cmp;

        return 0;
    }

    public override bool Equals(object obj)
    {
        return this.Equals(obj as Diagnostic);
    }

    public void AppendTo(StringBuilder builder, Diagnostic previous)
    {
        bool newEvent = previous == null || this.Category != previous.Category || this.Section != previous.Section;
        bool newFile = previous == null || this.Name != previous.Name;
        bool newSubcategory = previous == null || this.Description != previous.Description;

        // A new severity or section starts a group: a blank line separates it from the previous
        // one, and name and description headers are forced again.
        if (newEvent)
        {
            if (previous != null)
            {
                builder.Append('\n');
            }

            builder.AppendFormat("[{0}] {1}\n", this.Category, this.Section);

            newFile = true;
            newSubcategory = true;
        }

        // An empty name or description prints no header line.
        if (newFile && this.Name.Length > 0)
        {
            builder.Append("['").Append(this.Name).Append("']").Append("\n");
        }

        if (newSubcategory && this.Description.Length > 0)
        {
            builder.Append(this.Description).Append('\n');
        }

        if (this.Body != null)
        {
            // Multi-line bodies are fenced between "----" lines; single-line bodies are written
            // as-is.
            if (this.Body.Contains("\r") || this.Body.Contains("\n"))
            {
                builder.AppendFormat("----\n{0}\n----", this.Body).Append('\n');
                return;
            }
            builder.Append(this.Body).Append('\n');
        }
    }
}
