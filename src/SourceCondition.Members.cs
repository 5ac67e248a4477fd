using System.Collections.Generic;

internal sealed partial class SourceCondition
{
    /// <summary>
    /// The targets of the owning workspace whose language key equals <paramref name="key"/>.
    /// </summary>
    private static IEnumerable<BuildTarget> SelectTargets(ContextBase context, LanguageKey key)
    {
        Workspace workspace = (context as ObjectBase)?.OwnerWorkspace;
        if (workspace == null || key == null)
            yield break;
        foreach (BuildTarget target in workspace.Targets)
        {
            if (target.Key.IsNotDefault && target.Key.Target.Equals(key))
                yield return target;
        }
    }
}
