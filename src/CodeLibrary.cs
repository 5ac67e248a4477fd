/*
 * Builds a symbol tree of code units. Each unit is keyed by its full qualified name in one sorted
 * map and hung under a chain of namespace nodes that starts at an unnamed root. Each namespace
 * node the walk passes through is also recorded in a second map under its own name. Construction
 * first adds a fixed set of built-in types, parsed from embedded source text for the System
 * namespaces and a few primitive structs, and then adds the caller's initial units. AddUnit is the
 * one path that keeps both maps and the namespace tree in step, and it freezes each unit it
 * accepts.
 */
using System;
using System.Linq;

/// <summary>
/// Acts as the top symbol node: the root namespace's parent is set to the library itself, so the
/// whole namespace tree hangs from it.
/// </summary>
internal sealed class CodeLibrary : SymbolNode, IQualifiedNameContainer<QualifiedName> { 
    /// <summary>
    /// Every accepted unit, keyed by its full name. A name appears at most once because AddUnit
    /// returns false for a key already present, so the first unit with a given name wins.
    /// </summary>
    private readonly IPairDeque<QualifiedName, CodeUnit> units;
    /// <summary>
    /// Namespace with the empty name. AddUnit starts every walk here, so a unit whose name has only
    /// one part is attached directly to it.
    /// </summary>
    private readonly NamespaceNode root;
    /// <summary>
    /// Index of namespace nodes by their own qualified name. AddUnit fills it for each namespace
    /// prefix it walks whose name is not unknown; the root is never entered here, because the loop
    /// records only nodes returned by AddNamespace.
    /// </summary>
    private readonly IPairDeque<QualifiedName, NamespaceNode> nodes;

    /// <summary>
    /// Read-only view of the unit map. Additions must go through AddUnit so that the namespace tree
    /// and the node index stay consistent with it.
    /// </summary>
    public IPairView<QualifiedName, CodeUnit> Units 
    {
        get 
        { 
            return (units); 
        } 
    }

    /// <summary>
    /// Read-only view of the namespace index, for finding a namespace node by name without walking
    /// down from Root.
    /// </summary>
    public IPairView<QualifiedName, NamespaceNode> Nodes 
    {
        get 
        { 
            return (nodes); 
        } 
    }

    /// <summary>
    /// Top of the namespace tree; nodes below it are created only as a side effect of AddUnit.
    /// </summary>
    public NamespaceNode Root 
    {
        get 
        { 
            return (root); 
        } 
    }

    /// <summary>
    /// Passing null, the default, gives a library that holds just the built-ins.
    /// </summary>
    public CodeLibrary(ISequence<CodeUnit> initialUnits = null) { 
        // The unit map's size argument grows with the number of initial units, with a null
        // sequence counted as zero; keys are ordered by the default QualifiedName comparison.
        units = new RankedTreeMap<QualifiedName, CodeUnit>(new Comparison2<QualifiedName>(DefaultComparers<QualifiedName>.Compare), (28 + (initialUnits == null ? 0 : initialUnits.Length))); 
        nodes = new RankedTreeMap<QualifiedName, NamespaceNode>(new Comparison2<QualifiedName>(DefaultComparers<QualifiedName>.Compare), 12); 
        (root = new NamespaceNode(QualifiedName.Empty)).SetParent(this); 
        // Built-ins go in before the caller's units, so an initial unit that shares a built-in's
        // full name is rejected by AddUnit's duplicate check and the built-in stays.
        AddBuiltins(); 
        if ((initialUnits != null)) { 
            // AddUnit's return value is ignored here, so duplicates among the initial units are
            // dropped silently and whichever came first is kept.
            foreach (CodeUnit unit in initialUnits) { 
                AddUnit(unit); 
            } 
        } 
    }

    public override void Accept(IVisitor visitor, object argument = null) { 
        // Double dispatch: the visitor's overload for CodeLibrary receives this library, with the
        // caller's argument passed through unchanged.
        visitor.Visit(this, argument); 
    }

    /// <summary>
    /// Returns false and changes nothing when a unit with the same full name is already held.
    /// Otherwise it descends from the root through one namespace node per leading name part,
    /// indexes each such node the first time it appears, stores the unit, attaches it to the
    /// innermost node and freezes it. For a name with parts A.B.C, the loop runs for i = 0 and 1,
    /// reaching node A and then A.B, and the unit becomes a type of A.B; for a one-part name the
    /// loop does not run and the unit lands on the root.
    /// </summary>
    public bool AddUnit(CodeUnit unit) { 
        NamespaceNode node; 
        QualifiedName name = unit.FullName; 
        // The check comes before the walk, so a rejected unit leaves no new namespace nodes
        // behind.
        if (units.ContainsKey(name)) { 
            return (false); 
        } 
        node = root; 
        // The last part is the unit's own name, so PartCount - 1 limits the walk to the namespace
        // parts.
        for (var i = 0; (i < (name.PartCount - 1)); (i)++) { 
            node = node.AddNamespace(name.GetPart(i)); 
            // The key is the node's own name rather than the unit's, so a namespace shared by many
            // units is indexed only once.
            QualifiedName key = node.Name; 
            // Unknown names are never indexed, and an existing entry is never overwritten.
            if (((!key.IsUnknown 
                        && !nodes.ContainsKey(key)))) { 
                nodes.SetValue(key, node); 
            } 
        } 
        // The unit is stored only after its namespace path is in place, and is then attached to
        // the innermost node.
        units.SetValue(name, unit); 
        node.AddType(unit); 
        // Every accepted unit is frozen before AddUnit returns true; rejected units are left
        // untouched.
        unit.Freeze(); 
        return (true); 
    }

    /// <summary>
    /// The new library builds its own built-ins in its constructor and then receives this library's
    /// units through AddUnit. Units whose names it already holds, such as the built-ins, are
    /// skipped by the duplicate check, so the copy keeps its freshly parsed ones and stores the
    /// same unit objects as this library for all the rest.
    /// </summary>
    public override SymbolNode Clone() { 
        var copy = new CodeLibrary(null); 
        foreach (CodeUnit unit in units.SecondValues) { 
            copy.AddUnit(unit); 
        } 
        return (copy); 
    }

    public override string ToString() { 
        // The # placeholder in the pattern is filled with the unit count, converted to double for
        // Format; the count includes the built-ins.
        return (TextBuilder.CreateParser("CxLibrary{CodeUnits=#}").Format(((double) (units.Length)), NumberStyle.Default)); 
    }

    /// <summary>
    /// Base rules run first. Then each unit is checked inside a CodeUnits scope and labelled with
    /// its full name, and Leave closes that scope so that later checks are not nested under it.
    /// </summary>
    public override void ApplyRules(ErrorCollector errors) { 
        base.ApplyRules(errors); 
        errors.Enter("CodeUnits", null); 
        foreach (MapEntry<QualifiedName, CodeUnit> entry in units) { 
            errors.Check(entry.Key.ToString(), entry.Value); 
        } 
        errors.Leave(); 
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings) { }

    protected override bool HasContent() { 
        // Delegates to ChildrenCheck over the stored units only; the namespace nodes are not
        // consulted.
        return (ChildrenCheck<CodeUnit>.HasAny(units.SecondValues)); 
    }

    /// <summary>
    /// Loads one unit from embedded source text. A ParseException is handed to
    /// TinmanException.ReportImpossible, after which the method returns null. When the declaration
    /// is a ClassSymbol, its Predefined property is set to the given type, which is null for most
    /// built-ins.
    /// </summary>
    private static CodeUnit ParseUnit(string source, PredefinedType predefined = null) { 
        CodeUnit unit; 
        ClassSymbol symbol; 
        try { 
            unit = CodeUnit.LoadFile(source); 
        } catch (ParseException e) { 
            TinmanException.ReportImpossible("CxLibrary.Parse", e); 
            return (null); 
        } 
        // Declarations that are not ClassSymbol instances keep whatever Predefined value they
        // already had.
        if ((((symbol = unit.Declaration as ClassSymbol)) != null)) { 
            symbol.Predefined = predefined; 
        } 
        return (unit); 
    }

    /// <summary>
    /// Called once from the constructor, before any caller unit, so these names are always taken
    /// first.
    /// </summary>
    private void AddBuiltins() { 
        // Each primitive becomes an empty [CodeX] struct in System, tagged with its PredefinedType
        // through AddPredefined.
        this.AddPredefined(PredefinedType.Bool); 
        this.AddPredefined(PredefinedType.Char); 
        this.AddPredefined(PredefinedType.Double); 
        this.AddPredefined(PredefinedType.Float); 
        this.AddPredefined(PredefinedType.Int); 
        this.AddPredefined(PredefinedType.Long); 
        this.AddPredefined(PredefinedType.SByte); 
        this.AddPredefined(PredefinedType.Short); 
        this.AddPredefined(PredefinedType.Void); 
        // Generic array base type with a read-only Length, placed in the System namespace like
        // most of the built-ins.
        this.AddUnit(CodeLibrary.ParseUnit("\nusing CodeX;\n\nnamespace System\n{\n  /// <summary>\n  ///   Base type for all arrays.\n  /// </summary>\n  public class Array<T>\n  {\n    #region Public / Attributes\n    \n    /// <summary>\n    ///   Returns the length of this array.\n    /// </summary>\n    /// <value>[>=0] The array length, in elements.</value>\n    public int Length { get; }\n \n    #endregion\n  }\n}\n", null)); 
        this.AddUnit(CodeLibrary.ParseUnit("\nnamespace System\n{\n  /// <summary>\n  ///   Base class for all attributes.\n  /// </summary>\n  /// <remarks>\n  ///   Attributes are used to annotate code elements with additional semantics.\n  /// </remarks>\n  public abstract class Attribute\n  {     \n  }\n}\n", null)); 
        // The flag values are powers of two, and All is 7676, the sum of the ten single-target
        // values listed above it.
        this.AddUnit(CodeLibrary.ParseUnit("\nusing CodeX;\n\nnamespace System\n{\n  /// <summary>\n  ///   Enumeration of possible attribute targets.\n  /// </summary>\n  [CodeX, Flags]\n  public enum AttributeTargets\n  {\n    /// <summary>\n    ///   The attribute must not be present anywhere.\n    /// </summary>\n    None = 0,\n    \n    /// <summary>\n    ///   The attribute may be present on <c>class</c> declarations.\n    /// </summary>\n    Class = 4,\n\n    /// <summary>\n    ///   The attribute may be present on <c>struct</c> declarations.\n    /// </summary>\n    Struct = 8,\n\n    /// <summary>\n    ///   The attribute may be present on <c>enum</c> declarations.\n    /// </summary>\n    Enum = 16,\n\n    /// <summary>\n    ///   The attribute may be present on constructor members.\n    /// </summary>\n    Constructor = 32,\n\n    /// <summary>\n    ///   The attribute may be present on method members.\n    /// </summary>\n    Method = 64,\n\n    /// <summary>\n    ///   The attribute may be present on property members.\n    /// </summary>\n    Property = 128,\n\n    /// <summary>\n    ///   The attribute may be present on field members.\n    /// </summary>\n    Field = 256,\n\n    /// <summary>\n    ///   The attribute may be present on <c>interface</c> declarations.\n    /// </summary>\n    Interface = 1024,\n\n    /// <summary>\n    ///   The attribute may be present on constructor, method or delegate parameters.\n    /// </summary>\n    Parameter = 2048,\n\n    /// <summary>\n    ///   The attribute may be present on <c>delegate</c> declarations.\n    /// </summary>\n    Delegate = 4096,\n\n    /// <summary>\n    ///   The attribute may be present anywhere.\n    /// </summary>\n    All = 7676\n  }\n}\n", null)); 
        this.AddUnit(CodeLibrary.ParseUnit("\nusing CodeX;\n\nnamespace System\n{\n  /// <summary>\n  ///   Specifies usage constraints for an <see cref=\"Attribute\"/>.\n  /// </summary>\n  [CodeX]\n  public sealed class AttributeUsageAttribute : Attribute\n  {\n    #region Public / Attributes\n     \n    /// <summary>\n    ///   Will the attribute be inherited by overriding members?\n    /// </summary>\n    /// <value>\n    ///   <c>true</c> if the attribute will be inherited, <br/>\n    ///   <c>false</c> if it will not be inherited.\n    /// </value>\n    public bool Inherited { get { return false; } set { } }\n\n    #endregion\n\n    #region Public / Constructors\n\n    /// <summary>\n    ///   Creates a new instance of <see cref=\"AttributeUsageAttribute\"/>.\n    /// </summary>\n    /// <param name=\"validOn\">The allowed usage targets.</param>\n    public AttributeUsageAttribute(AttributeTargets validOn) { }\n\n    #endregion\n  }\n}\n", null)); 
        // The two enumeration interfaces go into System.Collections.Generic, so this call creates
        // the System.Collections and System.Collections.Generic namespace nodes.
        this.AddUnit(CodeLibrary.ParseUnit("\nnamespace System.Collections.Generic\n{\n  /// <summary>\n  ///   Base interface for classes that contain a sequence of values and provide a method for\n  ///   enumerating it.\n  /// </summary>\n  public interface IEnumerable<out T>\n  {\n    #region Public / Methods\n\n    /// <summary>\n    ///   Returns an enumerator object that can be used to enumerate the sequence values.\n    /// </summary>\n    /// <returns>[not-null] The enumerator object.</returns>\n    IEnumerator<T> GetEnumerator();\n\n    #endregion\n  }\n}\n", null)); 
        // Besides Current, Dispose and MoveNext, this IEnumerator declares MoveNextOwn, which its
        // documentation describes as disposing the enumerator when MoveNext returns false.
        this.AddUnit(CodeLibrary.ParseUnit("\nnamespace System.Collections.Generic\n{\n  /// <summary>\n  ///   Base interface for classes that enumerate over a sequence of values.\n  /// </summary>\n  /// <remarks>\n  ///   A newly created enumerator object is always positioned before the first element.\n  /// </remarks>\n  public interface IEnumerator<out T>\n  {\n    #region Public / Attributes\n\n    /// <summary>\n    ///   Returns the current sequence value.\n    /// </summary>\n    /// <remarks>\n    ///   This property may only be accessed after <see cref=\"MoveNext\"/> has returned <c>true</c>.\n    /// </remarks>\n    /// <value>The current sequence value.</value>\n    T Current { get; }\n\n    #endregion\n\n    #region Public / Methods\n\n    /// <summary>\n    ///   Disposes this enumerator object.\n    /// </summary>\n    /// <remarks>\n    ///   This method may be called when neither <see cref=\"MoveNext\"/> nor <see cref=\"Current\"/>\n    ///   will be called any more on this enumerator object.\n    /// </remarks>\n    void Dispose();\n\n    /// <summary>\n    ///   Tries to move to the next sequence value.\n    /// </summary>\n    /// <returns>\n    ///   <c>true</c> : the enumerator has moved to the next value, <br/>\n    ///   <c>false</c> : there are no more values in the sequence.\n    /// </returns>\n    bool MoveNext();\n\n    /// <summary>\n    ///   Calls <see cref=\"MoveNext\"/>, followed by a call to <see cref=\"Dispose\"/>, if it has\n    ///   returned <c>false</c>.\n    /// </summary>\n    /// <returns>\n    ///   The result of <see cref=\"MoveNext\"/>. If <c>false</c>, <c>this</c> enumerator object \n    ///   will have been disposed.\n    /// </returns>\n    bool MoveNextOwn();\n\n    #endregion\n  }\n}\n", null)); 
        // The only built-in in System.ComponentModel, so this call is what creates that namespace
        // node.
        this.AddUnit(CodeLibrary.ParseUnit("\nusing CodeX;\n\nnamespace System.ComponentModel\n{\n  [CodeX]\n  public sealed class BrowsableAttribute : Attribute\n  {     \n    #region Public / Constructors\n\n    public BrowsableAttribute(bool browsable) \n    {\n    }\n\n    #endregion\n  }\n}\n", null)); 
        this.AddUnit(CodeLibrary.ParseUnit("\nusing CodeX;\n\nnamespace System\n{\n  /// <summary>\n  ///   Base class of all exceptions.\n  /// </summary>\n  public class Exception\n  {\n    #region Public / Attributes\n    \n    /// <summary>\n    ///   Returns the human-readable exception message.\n    /// </summary>\n    /// <value>[not-null] The localized exception message.</value>\n    public virtual string Message { get; }\n\n    /// <summary>\n    ///   Returns a textual representation of this exception.\n    /// </summary>\n    /// <returns>[not-empty] The localized textual representation.</returns>\n    [Pure]\n    public virtual string ToString();\n \n    #endregion\n  }\n}\n", null)); 
        // This source uses CRLF line breaks where the others use LF; the parser receives it
        // exactly as written.
        this.AddUnit(CodeLibrary.ParseUnit("\r\nnamespace System\r\n{\r\n  /// <summary>\r\n  ///   Indicates that an enumeration can be treated as a bit field; that is, a set of flags.\r\n  /// </summary>\r\n  /// <remarks>\r\n  ///   The following conventions are in place for bit field enumerations:\r\n  ///   <list type=\"bullet\">\r\n  ///     <item>\r\n  ///       Exactly one item must have the value <c>0</c> and should be named <c>None</c>,\r\n  ///       <c>Unknown</c> or similar.\r\n  ///     </item>\r\n  ///     <item>\r\n  ///       The last item must be a bit field that contain all defined flags and should be named\r\n  ///       <c>All</c>, <c>Any</c> or similar.\r\n  ///     </item>\r\n  ///     <item>\r\n  ///       The documentation should clearly distinguish between items that represent a single bit\r\n  ///       and items that represent a bit mask.\r\n  ///     </item>\r\n  ///   </list>\r\n  /// </remarks>\r\n  public sealed class FlagsAttribute : Attribute\r\n  {\r\n  }\r\n}\r\n", null)); 
        this.AddUnit(CodeLibrary.ParseUnit("\nusing CodeX;\n\nnamespace System\n{\n  /// <summary>\n  ///   Base interface for classes that implement a comparison (less, equal, greater).\n  /// </summary>\n  public interface IComparable<T>\n  {\n    #region Public / Methods\n\n    /// <summary>\n    ///   Compares this object with the given one.\n    /// </summary>\n    /// <param name=\"other\">The object to compare to.</param>\n    /// <returns>\n    ///   &lt; 0 : if this object is less than <paramref name=\"other\"/>, <br/>\n    ///   = 0 : if this object is equal to <paramref name=\"other\"/>, <br/>\n    ///   > 0 : if this object is greater than <paramref name=\"other\"/>.\n    /// </returns>\n    [Pure]\n    int CompareTo(T other);\n\n    #endregion\n  }\n}\n", null)); 
        this.AddUnit(CodeLibrary.ParseUnit("\nnamespace System\n{\n  /// <summary>\n  ///   Base interface for all classes and interfaces that provide a special disposal method, which\n  ///   allows use of special code constructs. \n  /// </summary>\n  public interface IDisposable\n  {\n  }\n}\n", null)); 
        this.AddUnit(CodeLibrary.ParseUnit("\nusing CodeX;\n\nnamespace System\n{\n  /// <summary>\n  ///   Base interface for classes that implement an equality comparison.\n  /// </summary>\n  public interface IEquatable<T>\n  {\n    #region Public / Methods\n\n    /// <summary>\n    ///   Compares this object with the given one.\n    /// </summary>\n    /// <param name=\"other\">The object to compare to.</param>\n    /// <returns>\n    ///   <c>true</c> if this object is equal to <paramref name=\"other\"/>, <c>false</c> if not.\n    /// </returns>\n    [Pure]\n    bool Equals(T other);\n\n    #endregion\n  }\n}\n", null)); 
        this.AddUnit(CodeLibrary.ParseUnit("\nusing CodeX;\n\nnamespace System\n{\n  [CodeX]\n  public class IndexOutOfRangeException : Exception\n  {\n  }\n}\n", null)); 
        this.AddUnit(CodeLibrary.ParseUnit("\nnamespace System\n{\n  /// <summary>\n  ///   Opaque value for representing a native pointer.\n  /// </summary>\n  public struct IntPtr\n  {\n    #region Public / Constants\n\n    /// <summary>\n    ///   The <c>null</c> pointer value.\n    /// </summary>\n    public static readonly IntPtr Zero = new IntPtr();\n\n    #endregion\n  }\n}\n", null)); 
        this.AddUnit(CodeLibrary.ParseUnit("\nusing CodeX;\n\nnamespace System\n{\n  [CodeX]\n  public class InvalidCastException : Exception\n  {\n  }\n}\n", null)); 
        this.AddUnit(CodeLibrary.ParseUnit("\nusing CodeX;\n\nnamespace System\n{\n  [CodeX]\n  public class NotImplementedException : Exception\n  {\n  }\n}\n", null)); 
        this.AddUnit(CodeLibrary.ParseUnit("\nusing CodeX;\n\nnamespace System\n{\n  [CodeX]\n  public class NullReferenceException : Exception\n  {\n  }\n}\n", null)); 
        // Object and String are the only parsed built-ins given a PredefinedType, so ParseUnit
        // tags their class declarations with it.
        this.AddUnit(CodeLibrary.ParseUnit("\nusing CodeX;\n\nnamespace System\n{\n  /// <summary>\n  ///   Base class for all reference types.\n  /// </summary>\n  public class Object\n  {\n    #region Public / Methods\n\n    /// <summary>\n    ///   Compares the given object references.\n    /// </summary>\n    /// <param name=\"first\">The first object reference to compare.</param>\n    /// <param name=\"second\">The second object reference to compare.</param>\n    /// <returns>\n    ///   <c>true</c> if the references point to the same object or are both <c>null</c>, <br/>\n    ///   <c>false</c> if they are different.\n    /// </returns>\n    [Pure]\n    public static bool ReferenceEquals(object first, object second);\n\n    /// <summary>\n    ///   Compares the given objects.\n    /// </summary>\n    /// <param name=\"first\">The first object to compare.</param>\n    /// <param name=\"second\">The second object to compare.</param>\n    /// <returns>\n    ///   <c>true</c> if the objects are equal or both <c>null</c>, <br/>\n    ///   <c>false</c> if they are different.\n    /// </returns>\n    [Pure]\n    public static bool Equals(object first, object second);\n\n    /// <summary>\n    ///   Returns the hash-code for this object.\n    /// </summary>\n    /// <returns>The 32-bit hash-code value.</returns>\n    [Pure]\n    public virtual int GetHashCode();\n\n    /// <summary>\n    ///   Compares this object with the given one.\n    /// </summary>\n    /// <param name=\"other\">The object to compare to.</param>\n    /// <returns>\n    ///   <c>true</c> if <c>this</c> object is equal to <paramref name=\"other\"/>, <br/>\n    ///   <c>false</c> if it is different.\n    /// </returns>\n    [Pure]\n    public virtual bool Equals(object other);\n\n    /// <summary>\n    ///   Returns the string representation of this object.\n    /// </summary>\n    /// <returns>The string representation.</returns>\n    [Pure]\n    public virtual string ToString();\n\n    #endregion\n  }\n}\n", PredefinedType.Object)); 
        this.AddUnit(CodeLibrary.ParseUnit("\nusing CodeX;\n\nnamespace System\n{\n  [CodeX]\n  public class OutOfMemoryException : Exception\n  {\n  }\n}\n", null)); 
        // String implements IEquatable<string>, which is added earlier in this method.
        this.AddUnit(CodeLibrary.ParseUnit("\nusing CodeX;\n\nnamespace System\n{\n  /// <summary>\n  ///   A sequence of characters.\n  /// </summary>\n  public sealed class String : IEquatable<string>\n  {\n    #region Public / Attributes\n\n    /// <summary>\n    ///   Returns the length of the string.\n    /// </summary>\n    /// <value>[>=0] The string length, in characters.</value>\n    public int Length { get; }\n\n    #endregion\n\n    #region Public / Methods\n\n    /// <summary>\n    ///   Checks if this string contains the given <paramref name=\"other\"/> one.\n    /// </summary>\n    /// <param name=\"other\">The other string.</param>\n    /// <returns>\n    ///   <c>true</c> if this string contains <paramref name=\"other\"/>, <br/>\n    ///   <c>false</c> if it does not.\n    /// </returns>\n    [Pure]\n    public bool Contains(string other);\n\n    /// <summary>\n    ///   Checks if this string ends with the given <paramref name=\"other\"/> one.\n    /// </summary>\n    /// <param name=\"other\">The other string.</param>\n    /// <returns>\n    ///   <c>true</c> if this string ends with <paramref name=\"other\"/>, <br/>\n    ///   <c>false</c> if it does not.\n    /// </returns>\n    [Pure]\n    public bool EndsWith(string other);\n\n    /// <summary>\n    ///   Finds the first occurrence of the given <paramref name=\"other\"/> string in this string.\n    /// </summary>\n    /// <param name=\"other\">The other string.</param>\n    /// <returns>\n    ///   [>=-1] Index of the first character of the first occurrence of <paramref name=\"other\"/> in\n    ///   this string or <c>-1</c> iff <paramref name=\"other\"/> is not contained in this string.\n    /// </returns>\n    [Pure]\n    public int IndexOf(string other);\n\n    /// <summary>\n    ///   Finds the first occurrence of the given <paramref name=\"other\"/> string in this string.\n    /// </summary>\n    /// <param name=\"other\">The other string.</param>\n    /// <param name=\"startIndex\">\n    ///   [0..Length] Index of the first character in this string to include in the search.\n    /// </param>\n    /// <returns>\n    ///   [>=-1] Index of the first character of the first occurrence of <paramref name=\"other\"/> in\n    ///   this string or <c>-1</c> iff <paramref name=\"other\"/> is not contained in this string.\n    /// </returns>\n    [Pure]\n    public int IndexOf(string other, int startIndex);\n\n    /// <summary>\n    ///   Finds the last occurrence of the given <paramref name=\"other\"/> string in this string.\n    /// </summary>\n    /// <param name=\"other\">The other string.</param>\n    /// <returns>\n    ///   [>=-1] Index of the first character of the last occurrence of <paramref name=\"other\"/> in\n    ///   this string or <c>-1</c> iff <paramref name=\"other\"/> is not contained in this string.\n    /// </returns>\n    [Pure]\n    public int LastIndexOf(string other);\n\n    /// <summary>\n    ///   Finds the last occurrence of the given <paramref name=\"other\"/> string in this string.\n    /// </summary>\n    /// <param name=\"other\">The other string.</param>\n    /// <param name=\"startIndex\">\n    ///   [0..Length] Index of the first character in this string to include in the search.\n    /// </param>\n    /// <returns>\n    ///   [>=-1] Index of the first character of the last occurrence of <paramref name=\"other\"/> in\n    ///   this string or <c>-1</c> iff <paramref name=\"other\"/> is not contained in this string.\n    /// </returns>\n    [Pure]\n    public int LastIndexOf(string other, int startIndex);\n\n    /// <summary>\n    ///   Replaces all occurrences of <paramref name=\"a\"/> in this string with <paramref name=\"b\"/>.\n    /// </summary>\n    /// <param name=\"a\">The character to replace.</param>\n    /// <param name=\"b\">The replacement character.</param>\n    /// <returns>[not-null] The resulting string.</returns>\n    [Pure]\n    public string Replace(char a, char b);\n\n    /// <summary>\n    ///   Checks if this string starts with the given <paramref name=\"other\"/> one.\n    /// </summary>\n    /// <param name=\"other\">The other string.</param>\n    /// <returns>\n    ///   <c>true</c> if this string starts with <paramref name=\"other\"/>, <br/>\n    ///   <c>false</c> if it does not.\n    /// </returns>\n    [Pure]\n    public bool StartsWith(string other);\n\n    /// <summary>\n    ///   Returns a substring of this string, specified by starting index.\n    /// </summary>\n    /// <param name=\"startIndex\">[0..Length] Index of the first character to extract.</param>\n    /// <returns>[not-null] The resulting string.</returns>\n    [Pure]\n    public string Substring(int startIndex);\n\n    /// <summary>\n    ///   Returns a substring of this string, specified by starting index and length.\n    /// </summary>\n    /// <param name=\"startIndex\">[0..Length] Index of the first character to extract.</param>\n    /// <param name=\"length\">[0..Length-startIndex] Number of characters to extract.</param>\n    /// <returns>[not-null] The resulting string.</returns>\n    [Pure]\n    public string Substring(int startIndex, int length);\n\n    /// <summary>\n    ///   Removes both leading and trailing Unicode Whitespace characters from this string.\n    /// </summary>\n    /// <returns>[not-null] The resulting string.</returns>\n    [Pure]\n    public string Trim();\n\n    #endregion\n  }\n}\n", PredefinedType.String)); 
        // The library is frozen here, after the built-ins; the constructor adds its initial units
        // after this call.
        Freeze(); 
    }

    /// <summary>
    /// Generates the source of an empty public struct in System, marked [CodeX], with # replaced by
    /// the last part of the type's metadata name. It then passes the type on so that ParseUnit can
    /// tag the declaration if it is a ClassSymbol.
    /// </summary>
    private void AddPredefined(PredefinedType type) { 
        this.AddUnit(CodeLibrary.ParseUnit(TextBuilder.CreateParser("using CodeX;\n\nnamespace System \n{ \n  [CodeX]\n  public struct #\n  {\n  }\n}").Format(type.MetadataName.LastPart.ToString(), null), type)); 
    } 
} 
