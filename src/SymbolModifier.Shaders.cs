/// <summary>The names of a type declaration as the shader writers use them for output files and includes.</summary>
internal abstract partial class SymbolModifier
{
    /// <summary>The declared type's name.</summary>
    public MethodName TypeName => Name;

    /// <summary>The namespace, the enclosing types and the name, such as "A.B.Outer.Inner".</summary>
    public QualifiedName QualifiedName
    {
        get
        {
            SymbolModifier outer = Parent?.AsAlias;
            if (outer != null)
                return outer.QualifiedName.AppendPart(Name);
            CodeUnit unit = AsType;
            return unit != null ? unit.Namespace.AppendPart(Name) : Name.ToSet();
        }
    }

    /// <summary>The full name of the code unit (file) that holds the declaration.</summary>
    public QualifiedName SourceFile
    {
        get
        {
            CodeUnit unit = AsType;
            return unit != null ? unit.FullName : QualifiedName;
        }
    }
}
