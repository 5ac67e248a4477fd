using System;
using System.Collections.Generic;

/// <summary>
/// A directed graph of values, taken apart in layers: cycles, roots (no incoming edges) and
/// leaves (no outgoing edges) are removed and returned as groups of values.
/// </summary>
internal sealed class DirectedGraph<T> : DisposableBase
{
    private readonly Equality<T> equals;
    private List<GraphNode<T>> nodes;

    public IEnumerable<GraphEdge<T>> Edges
    {
        get
        {
            foreach (GraphNode<T> node in nodes.ToArray())
            {
                foreach (GraphEdge<T> edge in node.outgoing)
                {
                    yield return edge;
                }
            }
        }
    }

    /// <summary>
    /// The nodes without incoming edges.
    /// </summary>
    public GraphNode<T>[] Roots => nodes.FindAll(n => n.incoming.Count == 0).ToArray();

    /// <summary>
    /// The nodes without outgoing edges.
    /// </summary>
    public GraphNode<T>[] Leaves => nodes.FindAll(n => n.outgoing.Count == 0).ToArray();

    /// <summary>
    /// The cycles of the graph: each strongly connected group of two or more nodes, or a node
    /// with an edge to itself.
    /// </summary>
    public GraphNode<T>[][] Cycles
    {
        get
        {
            var result = new List<GraphNode<T>[]>();
            var index = new Dictionary<GraphNode<T>, int>();
            var low = new Dictionary<GraphNode<T>, int>();
            var stack = new List<GraphNode<T>>();
            foreach (GraphNode<T> node in nodes)
            {
                if (!index.ContainsKey(node))
                {
                    Connect(node, index, low, stack, result);
                }
            }
            return result.ToArray();
        }
    }

    /// <summary>
    /// The node of the value, added when the graph has none.
    /// </summary>
    public GraphNode<T> GetNode(T value)
    {
        foreach (GraphNode<T> node in nodes)
        {
            if (equals != null ? equals(node.Value, value) : EqualityComparer<T>.Default.Equals(node.Value, value))
            {
                return node;
            }
        }
        var added = new GraphNode<T>(value);
        nodes.Add(added);
        return added;
    }

    /// <summary>
    /// Adds an edge between the nodes of two values; an edge that is already there is not repeated.
    /// </summary>
    public void AddEdge(T from, T to)
    {
        GraphNode<T> fromNode = GetNode(from);
        GraphNode<T> toNode = GetNode(to);
        foreach (GraphEdge<T> edge in fromNode.outgoing)
        {
            if (edge.To == toNode)
            {
                return;
            }
        }
        var newEdge = new GraphEdge<T>(fromNode, toNode);
        fromNode.outgoing.Add(newEdge);
        toNode.incoming.Add(newEdge);
    }

    public T[] TakeRoots(Comparison2<T> order) => Take(Roots, order);

    public T[] TakeLeaves(Comparison2<T> order) => Take(Leaves, order);

    /// <summary>
    /// Removes the leaves, taken in the node order given.
    /// </summary>
    public T[] TakeLeaves(Comparison2<GraphNode<T>> order)
    {
        GraphNode<T>[] leaves = Leaves;
        if (order != null)
        {
            Array.Sort(leaves, (a, b) => order(a, b));
        }
        return Take(leaves, null);
    }

    /// <summary>
    /// Removes the first cycle and returns its values.
    /// </summary>
    public T[] TakeCycle(Comparison2<T> order)
    {
        GraphNode<T>[][] cycles = Cycles;
        return cycles.Length == 0 ? new T[0] : Take(cycles[0], order);
    }

    public DirectedGraph<T> Clone()
    {
        var copy = new DirectedGraph<T>(equals);
        foreach (GraphNode<T> node in nodes)
        {
            copy.GetNode(node.Value);
        }
        foreach (GraphEdge<T> edge in Edges)
        {
            copy.AddEdge(edge.From.Value, edge.To.Value);
        }
        return copy;
    }

    protected override void ReleaseResources()
    {
        nodes = null;
        base.ReleaseResources();
    }

    private T[] Take(GraphNode<T>[] group, Comparison2<T> order)
    {
        var values = new T[group.Length];
        for (int i = 0; i < group.Length; i++)
        {
            GraphNode<T> node = group[i];
            values[i] = node.Value;
            foreach (GraphEdge<T> edge in node.outgoing)
            {
                edge.To.incoming.Remove(edge);
            }
            foreach (GraphEdge<T> edge in node.incoming)
            {
                edge.From.outgoing.Remove(edge);
            }
            nodes.Remove(node);
        }
        if (order != null)
        {
            Array.Sort(values, (a, b) => order(a, b));
        }
        return values;
    }

    // Tarjan's strongly connected components.
    private static void Connect(GraphNode<T> node, Dictionary<GraphNode<T>, int> index, Dictionary<GraphNode<T>, int> low, List<GraphNode<T>> stack, List<GraphNode<T>[]> result)
    {
        index[node] = low[node] = index.Count;
        stack.Add(node);
        bool selfEdge = false;
        foreach (GraphEdge<T> edge in node.outgoing)
        {
            GraphNode<T> next = edge.To;
            if (next == node)
            {
                selfEdge = true;
            }
            if (!index.ContainsKey(next))
            {
                Connect(next, index, low, stack, result);
                low[node] = Math.Min(low[node], low[next]);
            }
            else if (stack.Contains(next))
            {
                low[node] = Math.Min(low[node], index[next]);
            }
        }
        if (low[node] == index[node])
        {
            int at = stack.LastIndexOf(node);
            GraphNode<T>[] group = stack.GetRange(at, stack.Count - at).ToArray();
            stack.RemoveRange(at, stack.Count - at);
            if (group.Length > 1 || selfEdge)
            {
                result.Add(group);
            }
        }
    }

    internal DirectedGraph(Equality<T> equals) : base(false)
    {
        this.equals = equals;
        nodes = new List<GraphNode<T>>();
    }
}
