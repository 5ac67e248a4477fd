/// <summary>A member of the semantic model that owns parameters (method, property, delegate).</summary>
internal interface IContainer : ContextBase
{
    /// <summary>The parameters, including an implicit leading one (such as the receiver of an extension method).</summary>
    ItemList<ParameterDeclaration> Parameters { get; }

    /// <summary>True when <see cref="Parameters"/> starts with an implicit parameter.</summary>
    bool HasImplicitParameter { get; }

    /// <summary>True for an extension method, whose receiver is the implicit first parameter.</summary>
    bool IsExtension => HasImplicitParameter;

    /// <summary>The declared parameter list, as a child list of the container.</summary>
    ItemList<ParameterDeclaration> aikf => Parameters;

    /// <summary>The type of the result (a method's return type, a delegate's result type).</summary>
    ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase> ResultType { get; }

    /// <summary>The type that declares the member.</summary>
    DeclarationBase Owner { get; }

    /// <summary>Same as <see cref="Owner"/>.</summary>
    DeclarationBase DeclaringType => Owner;

    /// <summary>The type of the value the member gives, as the dependency walk names <see cref="ResultType"/>.</summary>
    ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase> ElementType => ResultType;

    bool IsVirtual { get; }

    bool IsSealed { get; }

    /// <summary>True for a sealed member, which no further override can replace.</summary>
    bool IsFinal => IsSealed;

    /// <summary>The container as the declaration that carries the attributes.</summary>
    IAnnotatable Declaration => this as IAnnotatable;

    /// <summary>The container as the member symbol that declares it (a method); null for a type.</summary>
    Symbol DeclaringSymbol => this as Symbol;

    /// <summary>The nearest container that encloses this one; null at the top.</summary>
    new IContainer Parent
    {
        get
        {
            for (ContextBase node = ((ContextBase)this).Parent; node != null; node = node.Parent)
            {
                if (node is IContainer container)
                    return container;
            }
            return null;
        }
    }
}
