using System.Collections.Generic;

/// <summary>
/// Collects the diagnostics of a check or parse, each with the path of named or indexed parts
/// (such as "Members/3/Type") under which it was reported.
/// </summary>
internal partial class ErrorCollector
{
    private readonly List<Diagnostic2> items = new List<Diagnostic2>();
    private readonly List<string> paths = new List<string>();

    public int Count => items.Count;

    /// <summary>True when a diagnostic other than a parse warning was collected.</summary>
    public bool HasErrors
    {
        get
        {
            foreach (Diagnostic2 item in items)
                if (!(item is ParseFailure failure && failure.IsWarning))
                    return true;
            return false;
        }
    }

    /// <summary>The path under which the diagnostic at <paramref name="index"/> was reported ("" for the root).</summary>
    public string GetPath(int index) => paths[index];

    private void Collect(string path, Diagnostic2 diagnostic)
    {
        if (diagnostic == null)
            return;
        items.Add(diagnostic);
        paths.Add(path ?? "");
    }

    public void Add(Diagnostic2 diagnostic) => Collect(null, diagnostic);

    public void AddRange(IEnumerable<Diagnostic2> diagnostics)
    {
        if (diagnostics != null)
            foreach (Diagnostic2 diagnostic in diagnostics)
                Collect(null, diagnostic);
    }

    public void Report(Diagnostic2 diagnostic) => Collect(null, diagnostic);

    /// <summary>Reports <paramref name="diagnostic"/> under the part named <paramref name="name"/>.</summary>
    public void Report(string name, Diagnostic2 diagnostic, ExpressionNode at) => Collect(name, diagnostic);

    /// <summary>Reports <paramref name="diagnostic"/> under the part at <paramref name="index"/>.</summary>
    public void Report(int index, Diagnostic2 diagnostic, ExpressionNode at) => Collect(index.ToString(), diagnostic);
}
