using System;

/// <summary>ErrorCollector members the image readers use.</summary>
internal partial class ErrorCollector
{
    /// <summary>Reports <paramref name="diagnostic"/> under the part now selected.</summary>
    public void Warn(Diagnostic2 diagnostic) => Collect(CurrentPath, diagnostic);

    /// <summary>Selects the part for the file format being read, such as "GIF".</summary>
    public void SetFormat(string name, object node) => SelectPart(name, node);

    /// <summary>Reports every diagnostic of <paramref name="other"/> under the part now selected.</summary>
    public void Append(ErrorCollector other)
    {
        string prefix = CurrentPath;
        for (int i = 0; i < other.items.Count; i++)
        {
            string path = other.paths[i];
            Collect(prefix.Length == 0 ? path : path.Length == 0 ? prefix : prefix + "/" + path, other.items[i]);
        }
    }

    /// <summary>Reports every diagnostic under the part now selected.</summary>
    public void WarnAll(System.Collections.Generic.IEnumerable<Diagnostic2> diagnostics)
    {
        foreach (Diagnostic2 diagnostic in diagnostics)
            Warn(diagnostic);
    }
}
