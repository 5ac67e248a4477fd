/// <summary>A member of the semantic model that owns parameters (method, property, delegate).</summary>
internal interface IContainer
{
    /// <summary>The parameters, including an implicit leading one (such as the receiver of an extension method).</summary>
    ItemList<ParameterDeclaration> Parameters { get; }

    /// <summary>True when <see cref="Parameters"/> starts with an implicit parameter.</summary>
    bool HasImplicitParameter { get; }

    /// <summary>True for an extension method, whose receiver is the implicit first parameter.</summary>
    bool IsExtension => HasImplicitParameter;

    /// <summary>The declared parameter list, as a child list of the container.</summary>
    ItemList<ParameterDeclaration> aikf => Parameters;
}
