using System.Collections.Generic;

/// <summary>
/// A directed graph for ordering items by their dependencies. An edge runs from a node to a node
/// it points at (AddEdge(from, to)). Sources have no incoming edges, sinks no outgoing ones among
/// the nodes that remain; the Remove/Take methods take such nodes out, sorted by the given
/// comparison (or in insertion order without one).
/// </summary>
internal sealed class DependencyGraph<T> : DisposableBase
{
    public sealed class Node
    {
        internal readonly List<Node> Outgoing = new List<Node>();
        internal readonly List<Node> Incoming = new List<Node>();
        internal readonly int Order;

        internal Node(T value, int order)
        {
            Value = value;
            Order = order;
        }

        public T Value { get; }
    }

    private readonly Equality<T> equality;
    private readonly List<Node> nodes = new List<Node>();
    private int created;

    public DependencyGraph(Equality<T> equality) : base(false)
    {
        this.equality = equality;
    }

    /// <summary>The nodes not taken out yet.</summary>
    public ArrayList<Node> Remaining => new ArrayList<Node>(nodes.ToArray(), -1, null);

    public ArrayList<Node> Sources => new ArrayList<Node>(nodes.FindAll(node => node.Incoming.Count == 0).ToArray(), -1, null);

    public ArrayList<Node> Sinks => new ArrayList<Node>(nodes.FindAll(node => node.Outgoing.Count == 0).ToArray(), -1, null);

    private Node Find(T value)
    {
        foreach (Node node in nodes)
        {
            if (equality != null ? equality(node.Value, value) : EqualityComparer<T>.Default.Equals(node.Value, value))
            {
                return node;
            }
        }
        return null;
    }

    private Node GetOrAdd(T value)
    {
        Node node = Find(value);
        if (node == null)
        {
            nodes.Add(node = new Node(value, created++));
        }
        return node;
    }

    public void AddNode(T value) => GetOrAdd(value);

    /// <summary>Adds both nodes and an edge between them; a repeated edge is stored once.</summary>
    public void AddEdge(T from, T to)
    {
        Node source = GetOrAdd(from), target = GetOrAdd(to);
        if (!source.Outgoing.Contains(target))
        {
            source.Outgoing.Add(target);
            target.Incoming.Add(source);
        }
    }

    public void AddDependency(T from, T to) => AddEdge(from, to);

    public void Process(T value) => AddNode(value);

    public void Process(T from, T to) => AddEdge(from, to);

    private T[] Take(List<Node> taken, Comparison2<T> comparison)
    {
        foreach (Node node in taken)
        {
            nodes.Remove(node);
            foreach (Node next in node.Outgoing)
            {
                next.Incoming.Remove(node);
            }
            foreach (Node previous in node.Incoming)
            {
                previous.Outgoing.Remove(node);
            }
        }
        taken.Sort((x, y) =>
        {
            int result = comparison != null ? comparison(x.Value, y.Value) : 0;
            return result != 0 ? result : x.Order.CompareTo(y.Order);
        });
        return taken.ConvertAll(node => node.Value).ToArray();
    }

    /// <summary>Takes out the nodes without incoming edges.</summary>
    public T[] RemoveSources(Comparison2<T> comparison) => Take(nodes.FindAll(node => node.Incoming.Count == 0), comparison);

    /// <summary>Takes out the nodes without outgoing edges.</summary>
    public T[] RemoveSinks(Comparison2<T> comparison) => Take(nodes.FindAll(node => node.Outgoing.Count == 0), comparison);

    public T[] RemoveRoots(Comparison2<T> comparison) => RemoveSinks(comparison);

    /// <summary>Takes out the nodes nothing depends on (no incoming edges): dependents before their dependencies.</summary>
    public T[] RemoveLeaves(Comparison2<T> comparison) => RemoveSources(comparison);

    public T[] TakeReady(Comparison2<T> comparison) => RemoveSources(comparison);

    public T[] TakeRemaining(Comparison2<T> comparison) => Take(new List<Node>(nodes), comparison);

    /// <summary>
    /// Takes out every node in source order: repeatedly the sources, and when only cycles are
    /// left, the first node of one cycle.
    /// </summary>
    public T[] Process(Comparison2<T> comparison)
    {
        var order = new List<T>();
        while (nodes.Count > 0)
        {
            T[] batch = RemoveSources(comparison);
            if (batch.Length == 0)
            {
                batch = Take(new List<Node> { nodes[0] }, comparison);
            }
            order.AddRange(batch);
        }
        return order.ToArray();
    }

    /// <summary>
    /// Takes out the nodes of one cycle that runs through start (following outgoing edges, the
    /// smallest next node first), or start alone when no cycle runs through it.
    /// </summary>
    public T[] ExtractCycle(T start, int unused, Comparison2<T> comparison)
    {
        Node first = Find(start);
        if (first == null)
        {
            return new T[0];
        }
        var path = new List<Node>();
        var visited = new HashSet<Node>();
        if (!FindCycle(first, first, path, visited, comparison))
        {
            path.Clear();
            path.Add(first);
        }
        var values = path.ConvertAll(node => node.Value).ToArray();
        Take(path, null);
        return values;
    }

    private static bool FindCycle(Node node, Node target, List<Node> path, HashSet<Node> visited, Comparison2<T> comparison)
    {
        path.Add(node);
        visited.Add(node);
        var next = new List<Node>(node.Outgoing);
        if (comparison != null)
        {
            next.Sort((x, y) => comparison(x.Value, y.Value));
        }
        foreach (Node candidate in next)
        {
            if (candidate == target || (!visited.Contains(candidate) && FindCycle(candidate, target, path, visited, comparison)))
            {
                return true;
            }
        }
        path.RemoveAt(path.Count - 1);
        return false;
    }

    /// <summary>Takes out the nodes of one cycle, starting from the smallest remaining node.</summary>
    public T[] RemoveCycle(Comparison2<T> comparison)
    {
        if (nodes.Count == 0)
        {
            return new T[0];
        }
        var candidates = new List<Node>(nodes);
        candidates.Sort((x, y) =>
        {
            int result = comparison != null ? comparison(x.Value, y.Value) : 0;
            return result != 0 ? result : x.Order.CompareTo(y.Order);
        });
        T[] cycle = ExtractCycle(candidates[0].Value, 0, null);
        if (comparison != null)
        {
            System.Array.Sort(cycle, new System.Comparison<T>(comparison));
        }
        return cycle;
    }

    /// <summary>Takes out the nodes that depend on nothing left (no outgoing edges): one round of a dependency order.</summary>
    public T[] TakeIndependent(Comparison2<T> comparison) => RemoveSinks(comparison);

    /// <summary>The nodes not taken out yet; after the last round these form cycles.</summary>
    public ArrayList<Node> Pending => Remaining;

    /// <summary>The values of the nodes not taken out yet, sorted by the comparison (else in insertion order); the graph keeps them.</summary>
    public T[] GetRemaining(Comparison2<T> comparison)
    {
        var rest = new List<Node>(nodes);
        rest.Sort((x, y) =>
        {
            int result = comparison != null ? comparison(x.Value, y.Value) : 0;
            return result != 0 ? result : x.Order.CompareTo(y.Order);
        });
        return rest.ConvertAll(node => node.Value).ToArray();
    }

    protected override void ReleaseResources()
    {
        nodes.Clear();
        base.ReleaseResources();
    }
}
