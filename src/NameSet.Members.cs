using System.Collections.Generic;

internal sealed partial class NameSet
{
    /// <summary>The declarations of this namespace, as a header's member list reads them.</summary>
    internal IEnumerable<DeclarationBase> Members => Items;

    /// <summary>
    /// The namespace name followed by the names of the namespaces that enclose it, innermost
    /// first: "A.B.C", "A.B", "A".
    /// </summary>
    internal IEnumerable<Context> EnumerateNames()
    {
        if (Names.IsDefault)
            yield break;
        string name = (string)Names.Target;
        while (!string.IsNullOrEmpty(name))
        {
            yield return (Context)name;
            int dot = name.LastIndexOf('.');
            if (dot < 0)
                break;
            name = name.Substring(0, dot);
        }
    }
}
