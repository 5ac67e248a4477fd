/// <summary>A node of the translator's semantic model that can stand as a context (parent, reference target).</summary>
internal interface ContextBase
{
    /// <summary>The node that contains this one, or null for a root.</summary>
    ContextBase Parent { get; }

    /// <summary>The node as source text, for diagnostics that show the source.</summary>
    string ToSourceText() => ToString();

    /// <summary>False for a node that an API file (write mode 2) leaves out.</summary>
    bool IsPersistent => true;

    /// <summary>Called once the whole tree has been read back.</summary>
    void OnAfterLoad();

    /// <summary>Writes the node; mode 1 writes the normal file, mode 2 an API file.</summary>
    void WriteTo(System.IO.BinaryWriter writer, int mode);
}
