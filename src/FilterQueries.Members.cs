using System.Collections.Generic;
using System.Linq;

internal static partial class FilterQueries
{
    /// <summary>
    /// The model nodes whose full name is <paramref name="name"/>, looked up in the type registry
    /// that <paramref name="context"/> belongs to.
    /// </summary>
    public static IEnumerable<DeferredMember> EnumerateNodes(ContextBase context, Context name)
    {
        return EnumerateMembers(context, name);
    }

    /// <summary>
    /// The declarations whose full name is <paramref name="name"/>; empty when the context has no
    /// registry or the name is null.
    /// </summary>
    public static IEnumerable<DeclarationBase> EnumerateMembers(ContextBase context, Context name)
    {
        CoreTypeRegistry registry = FindRegistry(context);
        if (registry == null || name == null)
            return Enumerable.Empty<DeclarationBase>();
        return registry.FindDeclarations(name);
    }

    /// <summary>
    /// The parameters named <paramref name="name"/> that the context or its enclosing nodes
    /// declare, nearest first.
    /// </summary>
    public static IEnumerable<ParameterDeclaration> EnumerateByName(ContextBase context, string name)
    {
        for (ContextBase node = context; node != null; node = node.Parent)
        {
            var owner = node as ObjectBase;
            if (owner == null)
                continue;
            for (int i = 0; i < owner.ChildCount; i++)
            {
                var slot = owner.GetChild(i) as PersistableObject;
                if (slot == null)
                    continue;
                for (int k = 0; slot.GetChildAt(k) != null; k++)
                {
                    if (slot.GetChildAt(k) is ParameterDeclaration parameter && parameter.Name.IsNotDefault && parameter.Name.Target == name)
                        yield return parameter;
                }
            }
        }
    }

    private static CoreTypeRegistry FindRegistry(ContextBase context)
    {
        for (ContextBase node = context; node != null; node = node.Parent)
        {
            if (node is CoreTypeRegistry registry)
                return registry;
        }
        return (context as ObjectBase)?.OwnerWorkspace?.Options.RawValue;
    }
}
