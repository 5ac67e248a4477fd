using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

internal abstract partial class DeclarationBase
{
    /// <summary>
    /// The namespace that lists this declaration: the nearest one up the parent chain, else the
    /// name set of the registry whose items hold it; null for none.
    /// </summary>
    private NameSet airt
    {
        get
        {
            NameSet found = FindAncestor<NameSet>();
            if (found != null)
                return found;
            CoreTypeRegistry registry = Body;
            return registry == null ? null : registry.Types.FirstOrDefault(set => set.Items.Contains(this));
        }
    }

    /// <summary>
    /// The naming style of the project that holds this declaration.
    /// </summary>
    private NameProvider FindNamingStyle()
    {
        Workspace workspace = OwnerWorkspace;
        return workspace == null ? null : workspace.GetNamingStyle(this);
    }

    /// <summary>
    /// A stable id made from the full name, so the same declaration gets the same id in every run.
    /// </summary>
    private Guid MakeUniqueId()
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(FullName.ToString()));
        return new Guid(hash);
    }

    /// <summary>
    /// This declaration with its type parameters bound to <paramref name="arguments"/>: the type
    /// arguments stay with the reference that names them (see <see cref="TypeReference.FindMember"/>),
    /// so the declaration itself stands for every instance; null when the number of arguments does
    /// not match the number of type parameters.
    /// </summary>
    public virtual DeclarationBase Instantiate(CoreTypeRegistry registry, IEnumerable<LookupResult> arguments)
    {
        return arguments.Count() == ChildNodes.Count ? this : null;
    }

    /// <summary>The outermost declaration that this one is nested in; itself for a top-level declaration.</summary>
    public DeclarationBase Root
    {
        get
        {
            DeclarationBase root = this;
            while (root.Owner != null && root.Owner != root)
                root = root.Owner;
            return root;
        }
    }

    /// <summary>
    /// The declaration of that full name as seen from this declaration (see <see cref="IsDerivedFrom"/>).
    /// </summary>
    private DeclarationBase FindDeclaration(Context name)
    {
        return FilterQueries.SingleOrNull(FilterQueries.EnumerateMembers(this, name));
    }

    /// <summary>
    /// Fills in what the declarations below this one leave unset; returns this declaration.
    /// </summary>
    public virtual ContextBase PropagateDefaults()
    {
        for (int i = 0; i < ChildCount; i++)
        {
            if (GetChild(i) is PersistableObject slot)
            {
                for (int k = 0; slot.GetChildAt(k) != null; k++)
                    (slot.GetChildAt(k) as DeclarationBase)?.PropagateDefaults();
            }
        }
        return this;
    }
}
