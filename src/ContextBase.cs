/// <summary>A node of the translator's semantic model that can stand as a context (parent, reference target).</summary>
internal interface ContextBase
{
    /// <summary>The node that contains this one, or null for a root.</summary>
    ContextBase Parent { get; }

    /// <summary>The node as source text, for diagnostics that show the source.</summary>
    string ToSourceText() => ToString();
}
