/// <summary>The name of a named type reference, as the shader writers ask for it.</summary>
internal partial class ValueTypeNode
{
    /// <summary>The type's name as written.</summary>
    public QualifiedName TypeName => Name;

    /// <summary>Same as <see cref="TypeName"/>.</summary>
    public QualifiedName FullName => Name;
}
