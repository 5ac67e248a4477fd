using System;
using System.Collections.Generic;

/// <summary>ErrorCollector members that use <see cref="ConfigState"/>.</summary>
internal partial class ErrorCollector
{
    /// <summary>The collected diagnostics as a parse or configuration state.</summary>
    public ConfigState State => new ConfigState(items.ToArray());
}

/// <summary>
/// The scopes of ErrorCollector: a diagnostic is reported under the part (and item) of the node
/// being checked. <see cref="SelectPart(string, object)"/> selects a part, <see cref="SelectItem(int, object)"/> an
/// item of it, <see cref="Leave"/> leaves the innermost; a node given with either is checked under it.
/// </summary>
internal partial class ErrorCollector
{
    private readonly List<string> scope = new List<string>();
    private readonly Stack<int> frames = new Stack<int>();

    private int FrameStart => frames.Count == 0 ? 0 : frames.Peek();

    /// <summary>The path of the part now selected, such as "Parameters/x/Content"; "" at the root.</summary>
    public string CurrentPath => string.Join("/", scope);

    private void Truncate(int count)
    {
        if (scope.Count > count)
            scope.RemoveRange(count, scope.Count - count);
    }

    /// <summary>Runs the rules of <paramref name="node"/> with the selected part as the base of its own parts.</summary>
    private void CheckNode(object node)
    {
        if (!(node is DomItem item))
            return;
        frames.Push(scope.Count);
        try
        {
            item.ApplyRules(this);
        }
        finally
        {
            Truncate(frames.Pop());
        }
    }

    /// <summary>Selects the part <paramref name="name"/> of the node being checked and checks <paramref name="node"/> under it.</summary>
    public void SelectPart(string name, object node)
    {
        Truncate(FrameStart);
        scope.Add(name);
        CheckNode(node);
    }

    /// <summary>Reports <paramref name="diagnostic"/> under the part <paramref name="name"/>.</summary>
    public void ReportPart(string name, Diagnostic2 diagnostic, ExpressionNode at)
    {
        Truncate(FrameStart);
        Collect(scope.Count == 0 ? name : CurrentPath + "/" + name, diagnostic);
    }

    /// <summary>Selects the item <paramref name="key"/> of the selected part and checks <paramref name="node"/> under it.</summary>
    public void SelectItem(string key, object node)
    {
        Truncate(Math.Min(scope.Count, FrameStart + 1));
        scope.Add(key);
        CheckNode(node);
    }

    public void SelectItem(int index, object node) => SelectItem(index.ToString(), node);

    /// <summary>Leaves the innermost item or part selected in the node being checked.</summary>
    public void Leave()
    {
        if (scope.Count > FrameStart)
            scope.RemoveAt(scope.Count - 1);
    }

    /// <summary>Reports <paramref name="diagnostic"/> under the part <paramref name="name"/> of the node being checked.</summary>
    public void Add(string name, Diagnostic2 diagnostic, ExpressionNode at)
    {
        Collect(scope.Count == 0 ? name : CurrentPath + "/" + name, diagnostic);
    }
}
