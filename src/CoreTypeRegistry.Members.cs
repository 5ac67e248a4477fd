using System.Collections.Generic;
using System.Linq;

internal sealed partial class CoreTypeRegistry
{
    /// <summary>
    /// True when a type <paramref name="name"/> is declared in namespace <paramref name="ns"/>.
    /// </summary>
    public bool ContainsType(string ns, string name)
    {
        return FindDeclarations((Context)(ns + "." + name)).Any();
    }

    /// <summary>
    /// The declaration with the given full name: the one Register indexed, else the first that a
    /// name set lists. A missing required declaration throws; otherwise null is returned.
    /// </summary>
    public DeclarationBase Resolve(Context name, bool required)
    {
        DeclarationBase declaration;
        if (!byName.TryGetValue(name.ToKey(), out declaration))
            declaration = FindDeclarations(name).FirstOrDefault();
        if (declaration == null && required)
            throw ContextErrors.Error("Missing core type: " + name);
        return declaration;
    }

    public DeclarationBase GetMembersOf(Context name, bool required)
    {
        return Resolve(name, required);
    }

    public DeclarationBase FindByName(Context name, bool required)
    {
        return Resolve(name, required);
    }

    /// <summary>
    /// The declarations whose full name is <paramref name="name"/> (global marker ignored). A name
    /// set holds the declarations of one source file under their namespace name, which a full type
    /// name never equals, so the type lookups go through here rather than GetMembersOf.
    /// </summary>
    public IEnumerable<DeclarationBase> FindDeclarations(Context name)
    {
        return Types.SelectMany(set => set.Items).Where(declaration => declaration.FullName.Matches(name));
    }

    /// <summary>
    /// Hands each declaration's defaults on to the members below it (an enum's type to its items),
    /// then brings the model into canonical form (a setter gets its value parameter), once the
    /// sources and core types are in.
    /// </summary>
    internal void ApplyDefaults()
    {
        foreach (HeaderNode header in Entries)
            foreach (DeclarationBase declaration in header.Modifiers.Target.Items)
                declaration.PropagateDefaults();
        Normalize();
    }
}
