/*
 * Keeps the built-in core type declarations of a code model as header nodes in Entries, and
 * answers queries about them through three arrays built from Entries on first read and cached.
 * LoadCoreTypes fills Entries in three stages. It first removes disposable-type headers. It then
 * adds a struct for each simple type. Finally it adds each core library type, in each case by
 * parsing embedded or generated source text with CodeUnit.LoadFile, converting it with
 * ErrorFactory2.ConvertNamespace and appending it only when ContainsType reports the name absent.
 * Types gathers every NameSet below the registry, and GetMembersOf filters it by name, while
 * InstanceMembers and StaticMembers split the top-level declarations by IsPartial. Register
 * indexes a declaration by its full-name key in byName and drops the one member cache it affects,
 * and ResetState clears every cache and byName so later reads rebuild from the current Entries.
 */
using System.Linq;

/// <summary>
///   Representation of the standard library constituent namespace components.
/// </summary>
internal sealed partial class CoreTypeRegistry : DeferredMember
{
  /// <summary>
  ///   Returns the kind code of this node.
  /// </summary>
  /// <value>The constant <c>1</c>.</value>
  public override int KindCode => 1;
  /// <summary>
  /// Double dispatch: hands this registry and the caller's argument to the visitor's Visit overload
  /// for this type, so the visitor decides the handling; argument is null when the caller omits it.
  /// </summary>
  public override void Accept (ICodeModelVisitor visitor, object argument = null) { visitor.Visit(this, argument); }

  /// <summary>
  ///   The constituent direct member elements.
  /// </summary>
  /// <type>readonly node-list of <see cref="HeaderNode"/></type>
  public readonly ItemList<HeaderNode>.ChildListSlot Entries;
  /// <summary>
  /// Cache behind Types. Within this class only ResetState clears it, and Register leaves it alone,
  /// so name sets that enter the tree after the first read of Types stay out of the array until
  /// ResetState runs.
  /// </summary>
  private ResettableSlot<NameSet[]> typesSlot;

  /// <summary>
  ///   Returns all defined name sets.
  /// </summary>
  /// <returns>The array of defined name sets.</returns>
  /// <value>[not-null, no-null-items] The array of all defined name sets.</value>
  public NameSet[] Types
  {
    get
    {
      // CanClaim gates a one-time build: when it holds, the name sets are gathered from the whole
      // subtree and stored, and every later read returns that stored array without walking the
      // tree again.
      if (typesSlot.CanClaim) {
        typesSlot.Set(CollectNameSets().ToArray(), null);
      }
      return typesSlot.Value;
    }
  }

  /// <summary>
  /// Maps a declaration's full-name key to the declaration; only Register writes to it, where a
  /// second declaration with an equal key replaces the first, and ResetState empties it.
  /// </summary>
  private readonly System.Collections.Generic.Dictionary<Context, DeclarationBase> byName;

  /// <summary>
  ///   Returns all declarations that are not partial.
  /// </summary>
  /// <returns>The array of declarations.</returns>
  /// <value>[not-null, no-null-items] The array of declarations.</value>
  [Export]
  public DeclarationBase[] InstanceMembers
  {
    get
    {
      // Same build-once pattern as Types, but the list comes from CollectMembers(false), so only
      // declarations whose IsPartial is false appear; Register clears this cache whenever it
      // records a non-partial declaration.
      if (instanceMembersSlot.CanClaim) {
        instanceMembersSlot.Set(CollectMembers(false).ToArray(), null);
      }
      return instanceMembersSlot.Value;
    }
  }

  /// <summary>
  /// Cache behind InstanceMembers; reset by Register for non-partial declarations and by
  /// ResetState.
  /// </summary>
  private ResettableSlot<DeclarationBase[]> instanceMembersSlot;

  /// <summary>
  ///   Returns all declarations that are partial.
  /// </summary>
  /// <returns>The array of declarations.</returns>
  /// <value>[not-null, no-null-items] The array of declarations.</value>
  [Export]
  public DeclarationBase[] StaticMembers
  {
    get
    {
      // Built from CollectMembers(true), so it holds only declarations with IsPartial set; since
      // the test is a single boolean comparison, each top-level declaration seen at build time
      // lands in exactly one of InstanceMembers and StaticMembers.
      if (staticMembersSlot.CanClaim) {
        staticMembersSlot.Set(CollectMembers(true).ToArray(), null);
      }
      return staticMembersSlot.Value;
    }
  }

  /// <summary>
  /// Cache behind StaticMembers; reset by Register for partial declarations and by ResetState.
  /// </summary>
  private ResettableSlot<DeclarationBase[]> staticMembersSlot;

  /// <summary>
  ///   Initializes a new instance of the <see cref="CoreTypeRegistry"/> class.
  /// </summary>
  public CoreTypeRegistry()
  {
    // The child list is created with this registry as its owner, and it is the list GetSlot
    // returns at index 0.
    Entries = new ItemList<HeaderNode>.ChildListSlot((this));
    // Pre-sized with 1 << 16, that is 65,536, so the dictionary does not have to grow until that
    // many distinct keys have been registered.
    byName = new System.Collections.Generic.Dictionary<Context, DeclarationBase>(1 << 16);
  }
  /// <summary>
  /// Each embedded source below is a complete compilation unit that LoadCoreTypes parses only when
  /// its type is absent; .Trim() drops the blank lines around the verbatim literal, and a doubled
  /// quote inside these literals stands for one quote character in the parsed text.
  /// </summary>
  private static readonly string ArraySource = @"

using CodeX;

namespace System
{
  /// <summary>
  ///   Base type for all arrays.
  /// </summary>
  public class Array<T>
  {
    #region Public / Attributes

    /// <summary>
    ///   Returns the length of this array.
    /// </summary>
    /// <value>[>=0] The array length, in elements.</value>
    public int Length { get; }

    #endregion
  }
}

".Trim();

  private static readonly string AttributeSource = @"

namespace System
{
  /// <summary>
  ///   Base class for all attributes.
  /// </summary>
  /// <remarks>
  ///   Attributes are used to annotate code elements with additional semantics.
  /// </remarks>
  public abstract class Attribute
  {
    #region Public / Attributes

    /// <summary>
    ///   Is this attribute inherited by derived types?
    /// </summary>
    /// <value>
    ///   <c>true</c> if the attribute in inherited, <br/>
    ///   <c>false</c> if it is not inherited.
    /// </value>
    public bool Inherited { get; set; }

    #endregion
  }
}

".Trim();

  /// <summary>
  /// Every named flag is a power of two so flags can be combined bitwise, and All is the sum of all
  /// listed flags: 4 + 8 + 16 + 32 + 64 + 128 + 256 + 1024 + 2048 + 4096 = 7676.
  /// </summary>
  private static readonly string AttributeTargetsSource = @"

using CodeX;

namespace System
{
  /// <summary>
  ///   Enumeration of possible attribute targets.
  /// </summary>
  [CodeX, Flags]
  public enum AttributeTargets
  {
    /// <summary>
    ///   The attribute must not be present anywhere.
    /// </summary>
    None = 0,

    /// <summary>
    ///   The attribute may be present on <c>class</c> declarations.
    /// </summary>
    Class = 4,

    /// <summary>
    ///   The attribute may be present on <c>struct</c> declarations.
    /// </summary>
    Struct = 8,

    /// <summary>
    ///   The attribute may be present on <c>enum</c> declarations.
    /// </summary>
    Enum = 16,

    /// <summary>
    ///   The attribute may be present on constructor members.
    /// </summary>
    Constructor = 32,

    /// <summary>
    ///   The attribute may be present on method members.
    /// </summary>
    Method = 64,

    /// <summary>
    ///   The attribute may be present on property members.
    /// </summary>
    Property = 128,

    /// <summary>
    ///   The attribute may be present on field members.
    /// </summary>
    Field = 256,

    /// <summary>
    ///   The attribute may be present on <c>interface</c> declarations.
    /// </summary>
    Interface = 1024,

    /// <summary>
    ///   The attribute may be present on constructor, method or delegate parameters.
    /// </summary>
    Parameter = 2048,

    /// <summary>
    ///   The attribute may be present on <c>delegate</c> declarations.
    /// </summary>
    Delegate = 4096,

    /// <summary>
    ///   The attribute may be present anywhere.
    /// </summary>
    All = 7676
  }
}

".Trim();

  /// <summary>
  /// This text refers to Attribute and AttributeTargets by simple name; LoadCoreTypes adds both
  /// from the sources in this class whenever ContainsType reports them absent from System.
  /// </summary>
  private static readonly string AttributeUsageSource = @"

using CodeX;

namespace System
{
  /// <summary>
  ///   Specifies usage constraints for an <see cref=""Attribute""/>.
  /// </summary>
  [CodeX]
  public sealed class AttributeUsageAttribute : Attribute
  {
    #region Public / Attributes

    /// <summary>
    ///   Will the attribute be inherited by overriding members?
    /// </summary>
    /// <value>
    ///   <c>true</c> if the attribute will be inherited, <br/>
    ///   <c>false</c> if it will not be inherited.
    /// </value>
    public bool Inherited { get { return false; } set { } }

    #endregion

    #region Public / Constructors

    /// <summary>
    ///   Creates a new instance of <see cref=""AttributeUsageAttribute""/>.
    /// </summary>
    /// <param name=""validOn"">The allowed usage targets.</param>
    public AttributeUsageAttribute(AttributeTargets validOn) { }

    #endregion
  }
}

".Trim();

  private static readonly string EnumerableSource = @"

namespace System.Collections.Generic
{
  /// <summary>
  ///   Base interface for classes that contain a sequence of values and provide a method for
  ///   enumerating it.
  /// </summary>
  public interface IEnumerable<out T>
  {
    #region Public / Methods

    /// <summary>
    ///   Returns an enumerator object that can be used to enumerate the sequence values.
    /// </summary>
    /// <returns>[not-null] The enumerator object.</returns>
    IEnumerator<T> GetEnumerator();

    #endregion
  }
}

".Trim();

  /// <summary>
  /// Declares the members that the IEnumerable text's GetEnumerator result exposes; LoadCoreTypes
  /// checks for and adds this type before IEnumerable, both in System.Collections.Generic.
  /// </summary>
  private static readonly string EnumeratorSource = @"

namespace System.Collections.Generic
{
  /// <summary>
  ///   Base interface for classes that enumerate over a sequence of values.
  /// </summary>
  /// <remarks>
  ///   A newly created enumerator object is always positioned before the first element.
  /// </remarks>
  public interface IEnumerator<out T>
  {
    #region Public / Attributes

    /// <summary>
    ///   Returns the current sequence value.
    /// </summary>
    /// <remarks>
    ///   This property may only be accessed after <see cref=""MoveNext""/> has returned <c>true</c>.
    /// </remarks>
    /// <value>The current sequence value.</value>
    T Current { get; }

    #endregion

    #region Public / Methods

    /// <summary>
    ///   Disposes this enumerator object.
    /// </summary>
    /// <remarks>
    ///   This method may be called when neither <see cref=""MoveNext""/> nor <see cref=""Current""/>
    ///   will be called any more on this enumerator object.
    /// </remarks>
    void Dispose();

    /// <summary>
    ///   Tries to move to the next sequence value.
    /// </summary>
    /// <returns>
    ///   <c>true</c> : the enumerator has moved to the next value, <br/>
    ///   <c>false</c> : there are no more values in the sequence.
    /// </returns>
    bool MoveNext();

    /// <summary>
    ///   Calls <see cref=""MoveNext""/>, followed by a call to <see cref=""Dispose""/>, if it has
    ///   returned <c>false</c>.
    /// </summary>
    /// <returns>
    ///   The result of <see cref=""MoveNext""/>. If <c>false</c>, <c>this</c> enumerator object will
    ///   have been disposed.
    /// </returns>
    bool MoveNextOwn();

    #endregion
  }
}

".Trim();

  private static readonly string BrowsableSource = @"

using CodeX;

namespace System.ComponentModel
{
  /// <summary>
  ///   Indicates whether the annotated code element should be included in runtime reflection for
  ///   value browsing or not.
  /// </summary>
  [CodeX]
  public sealed class BrowsableAttribute : Attribute
  {
    #region Public / Constructors

    /// <summary>
    ///   Creates a new instance of <see cref=""BrowsableAttribute""/>.
    /// </summary>
    /// <param name=""browsable"">Include in runtime reflection for value browsing?</param>
    public BrowsableAttribute(bool browsable) 
    {
    }

    #endregion
  }
}

";

  private static readonly string ExceptionSource = @"

using CodeX;

namespace System
{
  /// <summary>
  ///   Base class of all exceptions.
  /// </summary>
  public class Exception
  {
    #region Public / Attributes

    /// <summary>
    ///   Returns the human-readable exception message.
    /// </summary>
    /// <value>[not-null] The localized exception message.</value>
    public virtual string Message { get; }

    /// <summary>
    ///   Returns a textual representation of this exception.
    /// </summary>
    /// <returns>[not-empty] The localized textual representation.</returns>
    [Pure]
    public virtual string ToString();

    #endregion
  }
}

".Trim();

  private static readonly string FlagsSource = @"

namespace System
{
  /// <summary>
  ///   Indicates that an enumeration can be treated as a bit field; that is, a set of flags.
  /// </summary>
  /// <remarks>
  ///   The following conventions are in place for bit field enumerations:
  ///   <list type=""bullet"">
  ///     <item>
  ///       Exactly one item must have the value <c>0</c> and should be named <c>None</c>,
  ///       <c>Unknown</c> or similar.
  ///     </item>
  ///     <item>
  ///       The last item must be a bit field that contain all defined flags and should be named
  ///       <c>All</c>, <c>Any</c> or similar.
  ///     </item>
  ///     <item>
  ///       The documentation should clearly distinguish between items that represent a single bit
  ///       and items that represent a bit mask.
  ///     </item>
  ///   </list>
  /// </remarks>
  public sealed class FlagsAttribute : Attribute
  {
  }
}

".Trim();

  private static readonly string ComparableSource = @"

using CodeX;

namespace System
{
  /// <summary>
  ///   Base interface for classes that implement a comparison (less, equal, greater).
  /// </summary>
  public interface IComparable<T>
  {
    #region Public / Methods

    /// <summary>
    ///   Compares this object with the given one.
    /// </summary>
    /// <param name=""other"">The object to compare to.</param>
    /// <returns>
    ///   &lt; 0 : if this object is less than <paramref name=""other""/>, <br/>
    ///   = 0 : if this object is equal to <paramref name=""other""/>, <br/>
    ///   > 0 : if this object is greater than <paramref name=""other""/>.
    /// </returns>
    [Pure]
    int CompareTo(T other);

    #endregion
  }
}

".Trim();

  private static readonly string DisposableSource = @"

namespace System
{
  /// <summary>
  ///   Base interface for all classes and interfaces that provide a special disposal method, which
  ///   allows use of special code constructs.
  /// </summary>
  public interface IDisposable
  {
  }
}

".Trim();

  private static readonly string EquatableSource = @"

using CodeX;

namespace System
{
  /// <summary>
  ///   Base interface for classes that implement an equality comparison.
  /// </summary>
  public interface IEquatable<T>
  {
    #region Public / Methods

    /// <summary>
    ///   Compares this object with the given one.
    /// </summary>
    /// <param name=""other"">The object to compare to.</param>
    /// <returns>
    ///   <c>true</c> if this object is equal to <paramref name=""other""/>, <c>false</c> if not.
    /// </returns>
    [Pure]
    bool Equals(T other);

    #endregion
  }
}

".Trim();

  private static readonly string IndexOutOfRangeSource = @"

using CodeX;

namespace System
{
  /// <summary>
  ///   An attempt has been made to access an element of a sequence outside of the valid index range.
  /// </summary>
  [CodeX]
  public class IndexOutOfRangeException : Exception
  {
  }
}

".Trim();

  private static readonly string IntPtrSource = @"

namespace System
{
  /// <summary>
  ///   Opaque value for representing a native pointer.
  /// </summary>
  public struct IntPtr
  {
    #region Public / Constants

    /// <summary>
    ///   The <c>null</c> pointer value.
    /// </summary>
    public static readonly IntPtr Zero = new IntPtr();

    #endregion
  }
}

".Trim();

  private static readonly string InvalidCastSource = @"

using CodeX;

namespace System
{
  /// <summary>
  ///   An attempt has been made to perform an invalid type cast.
  /// </summary>
  [CodeX]
  public class InvalidCastException : Exception
  {
  }
}

".Trim();

  private static readonly string NotImplementedSource = @"

using CodeX;

namespace System
{
  /// <summary>
  ///   The invoked feature has not been implemented.
  /// </summary>
  [CodeX]
  public class NotImplementedException : Exception
  {
  }
}

".Trim();

  private static readonly string NullReferenceSource = @"

using CodeX;

namespace System
{
  /// <summary>
  ///   A reference cannot be de-referenced because it has the value <c>null</c>.
  /// </summary>
  [CodeX]
  public class NullReferenceException : Exception
  {
  }
}

".Trim();

  /// <summary>
  /// The type names object and string are spelled as keywords in these texts, the same spelling
  /// that LoadCoreTypes passes to ContainsType for them.
  /// </summary>
  private static readonly string ObjectSource = @"

using CodeX;

namespace System
{
  /// <summary>
  ///   Base class for all reference types.
  /// </summary>
  public class object
  {
    #region Public / Methods

    /// <summary>
    ///   Compares the given object references.
    /// </summary>
    /// <param name=""first"">The first object reference to compare.</param>
    /// <param name=""second"">The second object reference to compare.</param>
    /// <returns>
    ///   <c>true</c> if the references point to the same object or are both <c>null</c>, <br/>
    ///   <c>false</c> if they are different.
    /// </returns>
    [Pure]
    public static bool ReferenceEquals(object first, object second);

    /// <summary>
    ///   Compares the given objects.
    /// </summary>
    /// <param name=""first"">The first object to compare.</param>
    /// <param name=""second"">The second object to compare.</param>
    /// <returns>
    ///   <c>true</c> if the objects are equal or both <c>null</c>, <br/>
    ///   <c>false</c> if they are different.
    /// </returns>
    [Pure]
    public static bool Equals(object first, object second);

    /// <summary>
    ///   Returns the hash-code for this object.
    /// </summary>
    /// <returns>The 32-bit hash-code value.</returns>
    [Pure]
    public virtual int GetHashCode();

    /// <summary>
    ///   Compares this object with the given one.
    /// </summary>
    /// <param name=""other"">The object to compare to.</param>
    /// <returns>
    ///   <c>true</c> if <c>this</c> object is equal to <paramref name=""other""/>, <br/>
    ///   <c>false</c> if it is different.
    /// </returns>
    [Pure]
    public virtual bool Equals(object other);

    /// <summary>
    ///   Returns the string representation of this object.
    /// </summary>
    /// <returns>The string representation.</returns>
    [Pure]
    public virtual string ToString();

    #endregion
  }
}

".Trim();

  private static readonly string OutOfMemorySource = @"

using CodeX;

namespace System
{
  /// <summary>
  ///   A memory allocation has failed because insufficient free memory is available.
  /// </summary>
  [CodeX]
  public class OutOfMemoryException : Exception
  {
  }
}

".Trim();

  /// <summary>
  /// The string text declares IEquatable&lt;string&gt; as its base interface, which EquatableSource
  /// supplies when absent; every method here ends with a semicolon and has no body, so the text
  /// only declares signatures.
  /// </summary>
  private static readonly string StringSource = @"

using CodeX;

namespace System
{
  /// <summary>
  ///   A sequence of characters.
  /// </summary>
  public sealed class string : IEquatable<string>
  {
    #region Public / Attributes

    /// <summary>
    ///   Returns the length of the string.
    /// </summary>
    /// <value>[>=0] The string length, in characters.</value>
    public int Length { get; }

    #endregion

    #region Public / Methods

    /// <summary>
    ///   Checks if this string contains the given <paramref name=""other""/> one.
    /// </summary>
    /// <param name=""other"">The other string.</param>
    /// <returns>
    ///   <c>true</c> if this string contains <paramref name=""other""/>, <br/>
    ///   <c>false</c> if it does not.
    /// </returns>
    [Pure]
    public bool Contains(string other);

    /// <summary>
    ///   Checks if this string ends with the given <paramref name=""other""/> one.
    /// </summary>
    /// <param name=""other"">The other string.</param>
    /// <returns>
    ///   <c>true</c> if this string ends with <paramref name=""other""/>, <br/>
    ///   <c>false</c> if it does not.
    /// </returns>
    [Pure]
    public bool EndsWith(string other);

    /// <summary>
    ///   Finds the first occurrence of the given <paramref name=""other""/> string in this string.
    /// </summary>
    /// <param name=""other"">The other string.</param>
    /// <returns>
    ///   [>=-1] Index of the first character of the first occurrence of <paramref name=""other""/> in
    ///   this string or <c>-1</c> iff <paramref name=""other""/> is not contained in this string.
    /// </returns>
    [Pure]
    public int IndexOf(string other);

    /// <summary>
    ///   Finds the first occurrence of the given <paramref name=""other""/> string in this string.
    /// </summary>
    /// <param name=""other"">The other string.</param>
    /// <param name=""startIndex"">
    ///   [0..Length] Index of the first character in this string to include in the search.
    /// </param>
    /// <returns>
    ///   [>=-1] Index of the first character of the first occurrence of <paramref name=""other""/> in
    ///   this string or <c>-1</c> iff <paramref name=""other""/> is not contained in this string.
    /// </returns>
    [Pure]
    public int IndexOf(string other, int startIndex);

    /// <summary>
    ///   Finds the last occurrence of the given <paramref name=""other""/> string in this string.
    /// </summary>
    /// <param name=""other"">The other string.</param>
    /// <returns>
    ///   [>=-1] Index of the first character of the last occurrence of <paramref name=""other""/> in
    ///   this string or <c>-1</c> iff <paramref name=""other""/> is not contained in this string.
    /// </returns>
    [Pure]
    public int LastIndexOf(string other);

    /// <summary>
    ///   Finds the last occurrence of the given <paramref name=""other""/> string in this string.
    /// </summary>
    /// <param name=""other"">The other string.</param>
    /// <param name=""startIndex"">
    ///   [0..Length] Index of the first character in this string to include in the search.
    /// </param>
    /// <returns>
    ///   [>=-1] Index of the first character of the last occurrence of <paramref name=""other""/> in
    ///   this string or <c>-1</c> iff <paramref name=""other""/> is not contained in this string.
    /// </returns>
    [Pure]
    public int LastIndexOf(string other, int startIndex);

    /// <summary>
    ///   Replaces all occurrences of <paramref name=""a""/> in this string with <paramref name=""b""/>.
    /// </summary>
    /// <param name=""a"">The character to replace.</param>
    /// <param name=""b"">The replacement character.</param>
    /// <returns>[not-null] The resulting string.</returns>
    [Pure]
    public string Replace(char a, char b);

    /// <summary>
    ///   Checks if this string starts with the given <paramref name=""other""/> one.
    /// </summary>
    /// <param name=""other"">The other string.</param>
    /// <returns>
    ///   <c>true</c> if this string starts with <paramref name=""other""/>, <br/>
    ///   <c>false</c> if it does not.
    /// </returns>
    [Pure]
    public bool StartsWith(string other);

    /// <summary>
    ///   Returns a substring of this string, specified by starting index.
    /// </summary>
    /// <param name=""startIndex"">[0..Length] Index of the first character to extract.</param>
    /// <returns>[not-null] The resulting string.</returns>
    [Pure]
    public string Substring(int startIndex);

    /// <summary>
    ///   Returns a substring of this string, specified by starting index and length.
    /// </summary>
    /// <param name=""startIndex"">[0..Length] Index of the first character to extract.</param>
    /// <param name=""length"">[0..Length-startIndex] Number of characters to extract.</param>
    /// <returns>[not-null] The resulting string.</returns>
    [Pure]
    public string Substring(int startIndex, int length);

    /// <summary>
    ///   Removes both leading and trailing Unicode Whitespace characters from this string.
    /// </summary>
    /// <returns>[not-null] The resulting string.</returns>
    [Pure]
    public string Trim();

    #endregion
  }
}

".Trim();

  /// <summary>
  ///   Loads the built-in core type declarations that are not yet present.
  /// </summary>
  /// <remarks>
  ///   Existing declarations of the disposable type are removed first.
  /// </remarks>
  public void LoadCoreTypes()
  {
    // Runs before any check below, so every header whose Modifiers.Target.Names.Target equals
    // WellKnownNames.DisposableType is gone from Entries by the time the ContainsType checks look
    // at the list.
    Entries.RemoveAll(node => node.Modifiers.Target.Names.Target == WellKnownNames.DisposableType);

    // Simple types come first, each through RegisterSimpleType, which does nothing when System
    // already holds the keyword name; for example "int" with typeof(int) yields a struct named
    // Int32 whose summary reads the simple type int.
    RegisterSimpleType("bool", typeof(bool));
    RegisterSimpleType("sbyte", typeof(sbyte));
    RegisterSimpleType("short", typeof(short));
    RegisterSimpleType("char", typeof(char));
    RegisterSimpleType("int", typeof(int));
    RegisterSimpleType("long", typeof(long));
    RegisterSimpleType("float", typeof(float));
    RegisterSimpleType("double", typeof(double));
    // typeof(void) is accepted here because only its Name, "Void", is used, to name the generated
    // struct.
    RegisterSimpleType("void", typeof(void));

    // Each core type follows the same guard: ContainsType is asked for the namespace and simple
    // name, and only on a miss is the embedded text parsed, converted to a header with
    // FilePath.None as its path, and appended to Entries. Because each line checks independently,
    // types already present are skipped one by one, and the appended headers keep the order of
    // these lines.
    if (!ContainsType("System", "object")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(ObjectSource), FilePath.None));
    if (!ContainsType("System", "IDisposable")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(DisposableSource), FilePath.None));
    if (!ContainsType("System", "IEquatable")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(EquatableSource), FilePath.None));
    if (!ContainsType("System", "IComparable")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(ComparableSource), FilePath.None));
    if (!ContainsType("System", "string")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(StringSource), FilePath.None));
    if (!ContainsType("System", "Array")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(ArraySource), FilePath.None));
    if (!ContainsType("System", "Exception")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(ExceptionSource), FilePath.None));
    if (!ContainsType("System", "FlagsAttribute")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(FlagsSource), FilePath.None));
    if (!ContainsType("System", "OutOfMemoryException")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(OutOfMemorySource), FilePath.None));
    if (!ContainsType("System", "IndexOutOfRangeException")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(IndexOutOfRangeSource), FilePath.None));
    if (!ContainsType("System", "InvalidCastException")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(InvalidCastSource), FilePath.None));
    if (!ContainsType("System", "NullReferenceException")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(NullReferenceSource), FilePath.None));
    if (!ContainsType("System", "NotImplementedException")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(NotImplementedSource), FilePath.None));
    if (!ContainsType("System", "IntPtr")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(IntPtrSource), FilePath.None));
    if (!ContainsType("System", "Attribute")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(AttributeSource), FilePath.None));
    if (!ContainsType("System", "AttributeUsageAttribute")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(AttributeUsageSource), FilePath.None));
    if (!ContainsType("System", "AttributeTargets")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(AttributeTargetsSource), FilePath.None));
    // These two are looked up in System.Collections.Generic and the last one in
    // System.ComponentModel, the namespaces written in their respective source texts.
    if (!ContainsType("System.Collections.Generic", "IEnumerator")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(EnumeratorSource), FilePath.None));
    if (!ContainsType("System.Collections.Generic", "IEnumerable")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(EnumerableSource), FilePath.None));
    if (!ContainsType("System.ComponentModel", "BrowsableAttribute")) Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile(BrowsableSource), FilePath.None));
  }

  /// <summary>
  /// Unconditionally true for every instance of this class.
  /// </summary>
  public override bool IsBuiltIn() => true;

  /// <summary>
  /// Calls the base reset first, then drops all three cached arrays, so the next read of Types,
  /// InstanceMembers or StaticMembers rebuilds from whatever Entries holds at that time; Entries
  /// itself is not touched.
  /// </summary>
  public override void ResetState() {
    base.ResetState();

    typesSlot.Reset(null);

    // All registrations are dropped here; a declaration is back in byName only after Register is
    // called for it again.
    byName.Clear();
    instanceMembersSlot.Reset(null);

    staticMembersSlot.Reset(null);
  }

  /// <summary>
  /// Entries is the only child slot: index 0 returns it and every other index, negative ones
  /// included, returns null.
  /// </summary>
  public override Child GetSlot (int index) => index == 0 ? Entries : null;

#region Protected helpers

  /// <summary>
  ///   Returns all declarations of the name sets that match the given name.
  /// </summary>
  /// <remarks>
  ///   The order is name set order, then declaration order.
  /// </remarks>
  /// <param name="name">[not-null] The fully-qualified type name.</param>
  /// <returns>
  ///   [not-null, no-null-items] The matching declarations.
  /// </returns>
  public System.Collections.Generic.IEnumerable<DeclarationBase> GetMembersOf(Context name) => Types.Where(nameSet => nameSet.Names.Matches(name)).SelectMany(nameSet => nameSet.Items);

  /// <summary>
  /// Adds a struct to namespace System unless ContainsType already reports nsq there; nsq serves
  /// only as the lookup name and the summary text, while t.Name names the struct.
  /// </summary>
  private void RegisterSimpleType(string nsq, System.Type t)
  {
    if (ContainsType("System", nsq)) return;

    // In this interpolated verbatim string, {{ and }} become single braces in the generated text
    // while {nsq} and {t.Name} are substituted; for example nsq "double" with typeof(double) gives
    // public struct Double with the summary the simple type double.
    Entries.Add(ErrorFactory2.ConvertNamespace(CodeUnit.LoadFile($@"
using CodeX;

namespace System 
{{ 
  /// <summary>
  ///   The simple type <c>{nsq}</c>.
  /// </summary>
  [CodeX]
  public struct {t.Name}
  {{
  }}
}}"), FilePath.None));
  }

  /// <summary>
  /// Has ObjectTreeUtil.CollectDescendants walk the descendants of this registry and appends each
  /// NameSet it reports, in the order reported; the starting capacity of 12 is only a sizing hint,
  /// and the list grows past it as needed.
  /// </summary>
  private System.Collections.Generic.IEnumerable<NameSet> CollectNameSets()
  {
    System.Collections.Generic.List<NameSet> result = new System.Collections.Generic.List<NameSet>(12);
    ObjectTreeUtil.CollectDescendants<NameSet>(this, false, (nameSet) => result.Add(nameSet));
    return result;
  }

  /// <summary>
  /// Scans one level only: for each header in Entries it reads node.Modifiers.Target.Items by index
  /// and keeps the declarations whose IsPartial equals field, so the result is in header order,
  /// then item order. The capacity is sized to the header count, not the declaration count.
  /// </summary>
  private System.Collections.Generic.IEnumerable<DeclarationBase> CollectMembers(bool field)
  {
    System.Collections.Generic.List<DeclarationBase> result = new System.Collections.Generic.List<DeclarationBase>(Entries.Count);
    foreach (HeaderNode node in Entries) {
      ItemList<DeclarationBase> definitions = node.Modifiers.Target.Items;
      for (int ni = definitions.Count, i = 0; i < ni; ++i) {
        DeclarationBase definition = definitions[i];
        // With field true a declaration whose IsPartial is false is skipped and a partial one is
        // kept; with field false it is the reverse.
        if (field != definition.IsPartial) continue;
        result.Add(definition);
      }
    }
    return result;
  }

#endregion

  /// <summary>
  /// Records a declaration for lookup by full name and invalidates only the member cache it belongs
  /// to, leaving Types and the other member array as they are.
  /// </summary>
  internal void Register(DeclarationBase declaration)
  {
    // The branch mirrors CollectMembers: partial declarations feed StaticMembers, so that cache is
    // reset, and all others feed InstanceMembers.
    if ((declaration).IsPartial) staticMembersSlot.Reset(null); else instanceMembersSlot.Reset(null);
    // FullName.ToKey() produces the Context value that byName is keyed by.
    Context key = (declaration).FullName.ToKey();
    // Indexer assignment overwrites: a second declaration with an equal key replaces the first
    // instead of throwing, as Dictionary.Add would.
    byName[key] = declaration;
  }
}
