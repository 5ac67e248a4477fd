using System.Collections.Generic;
using System.Linq;

internal static partial class FilterQueries
{
    /// <summary>
    /// The model nodes that <paramref name="name"/> stands for, seen from <paramref name="context"/>:
    /// a simple name is looked up as a local, a parameter and a member of an enclosing type (bases
    /// included), nearest scope first; then as a type (<see cref="EnumerateMembers"/>).
    /// </summary>
    public static IEnumerable<DeferredMember> EnumerateNodes(ContextBase context, Context name)
    {
        if (name != null && name.Count == 1)
        {
            string text = name[0];
            for (ContextBase node = context; node != null; node = node.Parent)
            {
                if (node is ExceptionDocumentation block && FindParameter(text, block) is ParameterDeclaration local)
                    return new DeferredMember[] { local };
            }
            ParameterDeclaration parameter = EnumerateByName(context, text).FirstOrDefault();
            if (parameter != null)
                return new DeferredMember[] { parameter };
            for (ContextBase node = context; node != null; node = node.Parent)
            {
                if (node is DeclarationBase type && type.FindMethods(name) is Symbol[] members && members.Length > 0)
                    return members;
            }
        }
        return EnumerateMembers(context, name);
    }

    /// <summary>
    /// The declarations that the type name <paramref name="name"/> stands for, seen from
    /// <paramref name="context"/>: relative to the enclosing file's namespace and its parents, then
    /// to its usings, then as a full name. Empty when the context has no registry or the name is null.
    /// A type reference that names a type parameter stands for the parameter's constraint type, or object.
    /// </summary>
    public static IEnumerable<DeclarationBase> EnumerateMembers(ContextBase context, Context name)
    {
        CoreTypeRegistry registry = FindRegistry(context);
        if (registry == null || name == null)
            return Enumerable.Empty<DeclarationBase>();
        if ((context as LookupResult)?.TypeParameter is NamespaceNode2 parameter)
            return parameter.Dictionary.IsSet ? new[] { parameter.Dictionary.Declaration } : registry.FindDeclarations(WellKnownNames.ObjectName);
        string text = name.ToString();
        HeaderNode header = null;
        for (ContextBase node = context; node != null && header == null; node = node.Parent)
            header = node as HeaderNode;
        if (header != null && !text.StartsWith("::", System.StringComparison.Ordinal))
        {
            var scopes = new List<string>();
            if (header.Modifiers.RawValue != null && header.Modifiers.Target.Names.IsNotDefault)
            {
                for (Context ns = header.Modifiers.Target.Names.Target; ns != null && !ns.IsRoot; ns = ns.Qualifier)
                    scopes.Add(ns.ToString());
            }
            scopes.AddRange(header.Parameters.Select(usingName => usingName.Operand.Target.ToString()));
            foreach (string scope in scopes)
            {
                DeclarationBase[] found = registry.FindDeclarations((Context)(scope + "." + text)).ToArray();
                if (found.Length > 0)
                    return found;
            }
        }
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
