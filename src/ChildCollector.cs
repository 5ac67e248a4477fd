using System.Collections.Generic;

/// <summary>
/// Walks model nodes and gathers the exception types they may throw, keeping for each type the
/// strongest severity; <see cref="Build"/> turns the result into a <see cref="Signature"/>. Each
/// node is walked once.
/// </summary>
internal sealed class ChildCollector
{
    private readonly List<DeclarationBase> order = new List<DeclarationBase>();
    private readonly Dictionary<DeclarationBase, ThrowSeverity> levels = new Dictionary<DeclarationBase, ThrowSeverity>();
    private readonly HashSet<object> visited;

    /// <summary>
    /// A collector inside <paramref name="parent"/> shares its record of walked nodes, so a node
    /// the outer walk has seen is not walked again.
    /// </summary>
    public ChildCollector(ChildCollector parent)
    {
        visited = parent != null ? parent.visited : new HashSet<object>(ReferenceEqualityComparer.Instance);
    }

    public int Count => order.Count;

    public void Add(DeclarationBase type, ThrowSeverity severity)
    {
        if (type == null || severity == ThrowSeverity.None)
            return;
        ThrowSeverity old;
        if (!levels.TryGetValue(type, out old))
        {
            order.Add(type);
            levels[type] = severity;
        }
        else if (severity > old)
        {
            levels[type] = severity;
        }
    }

    public void Add(IReferenceSource source)
    {
        if (source != null && visited.Add(source))
            source.CollectReferences(this);
    }

    public void Add(IDependencySource source)
    {
        Collect(source as ContextBase);
    }

    public void Add<T>(ReferenceNode.ObjectReference<T> reference) where T : class
    {
        if (reference != null)
            Collect(reference.RawValue as ContextBase);
    }

    public void Add<T>(IEnumerable<T> items) where T : class
    {
        if (items == null)
            return;
        foreach (T item in items)
            Collect(item as ContextBase);
    }

    /// <summary>
    /// Walks one node: what it depends on, its children, then what it throws itself.
    /// </summary>
    public void Collect(ContextBase node)
    {
        var member = node as DeferredMember;
        if (member == null || !visited.Add(member))
            return;
        member.CollectDependencies(this);
        member.CollectChildren(this);
        member.CollectExceptions(this);
    }

    public void Collect(DeclarationBase declaration, ThrowSeverity severity)
    {
        Add(declaration, severity);
    }

    public void Collect<T>(ReferenceNode.ObjectReference<T> reference) where T : class
    {
        Add(reference);
    }

    public Signature Collect()
    {
        return Build();
    }

    public Signature Build()
    {
        return new Signature(order.ToArray(), new Dictionary<DeclarationBase, ThrowSeverity>(levels));
    }
}
