/// <summary>
/// Predefined type is a C# keyword type such as int or string.
/// </summary>
internal sealed class PredefinedType : TypeSymbol
{
    /// <summary>
    /// The keyword is what FromKeyword matches and WriteTo prints.
    /// </summary>
    private readonly string keyword;
    /// <summary>
    /// The full name used as the key in FindImplementation; Unknown gets QualifiedName.Empty.
    /// </summary>
    private readonly QualifiedName metadataName;

    public override bool IsConstructed
    {
        get
        {
            return false;
        }
    }

    public bool CanNew
    {
        get
        {
            // Compares keyword strings, so only the object singleton gives true.
            return keyword == PredefinedType.Object.keyword;
        }
    }

    [Indexed]
    public string Keyword
    {
        get
        {
            return keyword;
        }
    }

    [Indexed]
    public QualifiedName MetadataName
    {
        get
        {
            return metadataName;
        }
    }

    /// <summary>
    /// Tests each singleton's keyword in turn and returns the matching instance, for example "int"
    /// gives Int; any other text, including "Int32" and Unknown's "?", gives null.
    /// </summary>
    [Factory]
    public static PredefinedType FromKeyword (string name)
    {
        if (name == PredefinedType.Bool.Keyword)
        {
            return PredefinedType.Bool;
        }

        if (name == PredefinedType.Char.Keyword)
        {
            return PredefinedType.Char;
        }

        if (name == PredefinedType.Float.Keyword)
        {
            return PredefinedType.Float;
        }

        if (name == PredefinedType.Double.Keyword)
        {
            return PredefinedType.Double;
        }

        if (name == PredefinedType.Short.Keyword)
        {
            return PredefinedType.Short;
        }

        if (name == PredefinedType.Int.Keyword)
        {
            return PredefinedType.Int;
        }

        if (name == PredefinedType.Long.Keyword)
        {
            return PredefinedType.Long;
        }

        if (name == PredefinedType.SByte.Keyword)
        {
            return PredefinedType.SByte;
        }

        if (name == PredefinedType.Object.Keyword)
        {
            return PredefinedType.Object;
        }

        if (name == PredefinedType.String.Keyword)
        {
            return PredefinedType.String;
        }

        if (name == PredefinedType.Void.Keyword)
        {
            return PredefinedType.Void;
        }

        return null;
    }

    public override void Accept (IVisitor visitor, object data = null)
    {
        visitor.Visit (this, data);
    }

    public override SymbolNode Normalize()
    {
        return this;
    }

    public override bool IsCompatibleWith (TypeSymbol type)
    {
        PredefinedType primitive;

        // A class symbol that stands for a predefined type is mapped to that singleton, so both
        // forms compare the same way below.
        if ((primitive = type as PredefinedType) == null)
        {
            ClassSymbol classSymbol;

            if ((classSymbol = type.Resolved as ClassSymbol) != null)
            {
                primitive = classSymbol.Predefined;
            }
        }

        // Each type accepts itself, including Unknown, Bool, Char, SByte and Void, which accept
        // nothing else.
        if (primitive == this)
        {
            return true;
        }

        if (primitive == null)
        {
            return false;
        }

        // Besides themselves, object and string accept only Unknown, so object does not accept
        // string here.
        if (this == PredefinedType.Object || this == PredefinedType.String)
        {
            return primitive == PredefinedType.Unknown;
        }

        // The checks below form the numeric widening table, with this as the target: double
        // accepts char, float, int, long, sbyte and short.
        if (this == PredefinedType.Double)
        {
            return primitive == PredefinedType.Char || primitive == PredefinedType.Float
                   || primitive == PredefinedType.Int
                   || primitive == PredefinedType.Long
                   || primitive == PredefinedType.SByte
                   || primitive == PredefinedType.Short;
        }

        if (this == PredefinedType.Float)
        {
            return primitive == PredefinedType.Char || primitive == PredefinedType.Int
                   || primitive == PredefinedType.Long
                   || primitive == PredefinedType.SByte
                   || primitive == PredefinedType.Short;
        }

        // Int accepts char, sbyte and short, so Int accepts Short, but Short does not accept Int.
        if (this == PredefinedType.Int)
        {
            return primitive == PredefinedType.Char ||
                    primitive == PredefinedType.SByte || primitive == PredefinedType.Short;
        }

        if (this == PredefinedType.Long)
        {
            return primitive == PredefinedType.Char || primitive == PredefinedType.Int
                   || primitive == PredefinedType.SByte || primitive == PredefinedType.Short;
        }

        // Every target not handled above reaches this line, and only short accepts sbyte; Bool,
        // Char, SByte, Void and Unknown give false here.
        return this == PredefinedType.Short && primitive == PredefinedType.SByte;
    }

    /// <summary>
    /// Unlike IsCompatibleWith, this applies no widening: it is true only for this same singleton
    /// or for a class whose Predefined is this.
    /// </summary>
    public override bool IsExactly (TypeSymbol type)
    {
        if (type == this)
        {
            return true;
        }

        ClassSymbol classSymbol;

        if ((classSymbol = type.Resolved as ClassSymbol) != null)
        {
            return this == classSymbol.Predefined;
        }

        return false;
    }

    /// <summary>
    /// Finds the library through scope.AsField, looks up the unit keyed by metadataName, and
    /// returns its declaration only if that is a ClassSymbol; a missing scope, library or unit
    /// gives null.
    /// </summary>
    public override SymbolNode FindImplementation (SymbolNode scope)
    {
        CodeLibrary library;

        if (scope == null || (library = scope.AsField) == null)
        {
            return null;
        }

        CodeUnit unit;

        if ((unit = library.Units.GetValueOrDefault (this.metadataName, null)) == null)
        {
            return null;
        }

        return unit.Declaration as ClassSymbol;
    }

    public override void WriteTo (CodeWriter writer, ScopedSettings settings)
    {
        // Writes the keyword, for example "int" rather than System.Int32.
        writer.WriteCode (this.keyword, false);
    }

    /// <summary>
    /// Used by Unknown, which has no metadata name.
    /// </summary>
    private PredefinedType(string name)
    {
        keyword = name;
        metadataName = QualifiedName.Empty;
    }

    private PredefinedType(string name, string fullName)
    {
        keyword = name;
        metadataName = QualifiedName.Parse (fullName);
    }

    /// <summary>
    /// Each keyword has exactly one instance and the constructors are private, so the == checks in
    /// this class rely on reference identity.
    /// </summary>
    [Singleton]
    public static readonly PredefinedType Bool = new PredefinedType ("bool", "System.Boolean");

    [Singleton]
    public static readonly PredefinedType Char = new PredefinedType ("char", "System.Char");

    [Singleton]
    public static readonly PredefinedType Double = new PredefinedType ("double", "System.Double");

    [Singleton]
    public static readonly PredefinedType Float = new PredefinedType ("float", "System.Single");

    [Singleton]
    public static readonly PredefinedType Int = new PredefinedType ("int", "System.Int32");

    [Singleton]
    public static readonly PredefinedType Long = new PredefinedType ("long", "System.Int64");

    [Singleton]
    public static readonly PredefinedType Unknown = new PredefinedType ("?");

    [Singleton]
    public static readonly PredefinedType Object = new PredefinedType ("object", "System.Object");

    [Singleton]
    public static readonly PredefinedType SByte = new PredefinedType ("sbyte", "System.SByte");

    [Singleton]
    public static readonly PredefinedType Short = new PredefinedType ("short", "System.Int16");

    [Singleton]
    public static readonly PredefinedType String = new PredefinedType ("string", "System.String");

    [Singleton]
    public static readonly PredefinedType Void = new PredefinedType ("void", "System.Void");
}
