/*
 * Defines reference nodes that hold one value (an enum, an equatable struct, a class object or an
 * owned child object) and write it to and read it from a binary stream. A present flag comes first
 * for nullable values. The multi and child-collection variants pass the stored value and owning
 * Element to a selector, and cache the matches in a private field. Each cached match is registered
 * in ReferenceTracker.Instance. OnAfterLoad unregisters the matches and clears the cache; nothing
 * else clears it, so a changed Value is seen by Items only after OnAfterLoad runs.
 */
using System;
using System.IO;

internal abstract partial class ReferenceNode : PersistableObject {
  protected ReferenceNode(ObjectBase owner) : base(owner) {}

  /// <summary>
  /// The resolved cache holds the NoItems sentinel, one T0, or a T0[]; this turns each form into an
  /// array, so one item becomes a one-element array and NoItems becomes an empty array.
  /// </summary>
  private static T0[] ToArray<T0>(object resolved) where T0 : class {
    if (resolved == NoItems) return Array.Empty<T0>();
    var item = resolved as T0;
    if (item != null) return new T0[1] {item};
    return (T0[]) resolved;
  }

  /// <summary>
  /// Returns item unchanged when non-null; otherwise throws the error built from the node's Name.
  /// </summary>
  private static T0 Require<T0>(Child node, T0 item) where T0 : class {
    return item ?? throw ContextErrors.MissingReference(node.Name, node);
  }

  /// <summary>
  /// Sentinel for "resolved, nothing matched", kept apart from null, which means "not resolved
  /// yet".
  /// </summary>
  private static readonly object NoItems = new object();

  public sealed class EnumReference<T0> : ValueReference<T0> where T0 : struct, Enum {
    public EnumReference(ObjectBase owner) : base(owner) {}

    public override void ReadFrom(BinaryReader reader, bool full) {
      // The enum is stored on the wire as a 4-byte Int32; WriteTo casts it back to int so the two
      // sides match.
      Value = ArrayMath<T0>.Convert(reader.ReadInt32());
    }

    public override bool ValueEquals(T0 other) {
      return other.Equals(Value);
    }

    public override void WriteTo(BinaryWriter writer, int mode) {
      writer.Write((int) ArrayMath<T0>.Convert(Value));
    }
  }

  public abstract partial class ClassReference<T0> : ObjectReference<T0> where T0 : class, IEquatable<T0> {
    public sealed override void ReadFrom(BinaryReader reader, bool full) {
      // Reads the presence flag written by WriteTo; the serializer payload follows only when the
      // flag is true.
      Target = reader.ReadBoolean() ? GetSerializer<T0>().Read(reader) : null;
    }

    public sealed override bool ValueEquals(T0 other) {
      return EqualityHelper<T0>.AreEqual(Value, other);
    }

    public sealed override void WriteTo(BinaryWriter writer, int mode) {
      if (Value == null) {
        writer.Write(false);
        return;
      }

      writer.Write(true);
      GetSerializer<T0>().Write(Value, writer);
    }

    protected ClassReference(ObjectBase owner) : base(owner) {}

    public sealed class SetClassReference : ClassReference<T0> {
      public SetClassReference(ObjectBase owner, T0 value = null) : base(owner) {
        Value = value;
      }

      /// <summary>
      /// Valid only while a value is held; AlwaysSetClassReference accepts null too.
      /// </summary>
      public override bool IsValid() {
        return Value != null;
      }
    }

    public sealed class AlwaysSetClassReference : ClassReference<T0> {
      public AlwaysSetClassReference(ObjectBase owner) : base(owner) {}

      public override bool IsValid() {
        return true;
      }
    }
  }

  public abstract partial class MultiReference<T0, T1> : ClassReference<T0>, IReferenceCollection<T1>, IReferenceHolder, Child, IEquatable<Child>, IPersistenceListener where T0 : class, IEquatable<T0> where T1 : class, ContextBase {
    /// <summary>
    /// Null until ResolveState runs; then NoItems, a single T1, or a T1[] of every match.
    /// </summary>
    private object resolved;
    private readonly ReferenceSelector<T0, T1> selector;

    public T1 RequiredItem {
      get { return Require<T1>(this, OptionalItem); }
    }

    public T1[] Items {
      get {
        ResolveState();
        return ToArray<T1>(resolved);
      }
    }

    public T1 OptionalItem {
      get {
        ResolveState();
        return resolved as T1;
      }
    }

    /// <summary>
    /// Undoes exactly the AddReference calls made by ResolveState, one per cached item, so tracker
    /// counts stay balanced, then clears the cache so the next access runs the selector again.
    /// </summary>
    public sealed override void OnAfterLoad() {
      var item = resolved as T1;
      if (item != null) ReferenceTracker.Instance.RemoveReference(Element, item);
      else {
        var items = resolved as T1[];
        if (items != null) {
          foreach (var each in items) ReferenceTracker.Instance.RemoveReference(Element, each);
        }
      }

      resolved = null;
    }

    /// <summary>
    /// Lazily runs the selector once and returns 0 for no match, 1 for one and 2 for several. If
    /// the selector yields A, B and C, then resolved is first A, then becomes the array [A, B, C],
    /// with one AddReference per item, and the result is 2.
    /// </summary>
    public int ResolveState() {
      if (resolved == null) {
        using (var enumerator = selector(Element, Value).GetEnumerator()) {
          resolved = NoItems;
          if (enumerator.MoveNext()) {
            resolved = enumerator.Current;
            ReferenceTracker.Instance.AddReference(Element, enumerator.Current);
            if (enumerator.MoveNext()) {
              var items =
                new PathCollection<T1>(new Equality<T1>(object.ReferenceEquals), 12);
              items.Add((T1) resolved);
              do {
                items.Add(enumerator.Current);
                ReferenceTracker.Instance.AddReference(Element, enumerator.Current);
              } while (enumerator.MoveNext());

              resolved = items.ToArray();
            }
          }
        }
      }

      return resolved == NoItems ? 0 : resolved is T1 ? 1 : 2;
    }

    protected MultiReference(ObjectBase owner, ReferenceSelector<T0, T1> selector) : base(owner) {
      this.selector = selector;
      // resolved is still null here, so this removes nothing and only leaves the cache unresolved.
      OnAfterLoad();
    }

    public abstract class MultiReferenceBase : MultiReference<T0, T1> {
      protected MultiReferenceBase(ObjectBase owner, ReferenceSelector<T0, T1> selector) : base(owner, selector) {}

      public sealed class RequiredMultiReference : MultiReferenceBase {
        public RequiredMultiReference(ObjectBase owner, ReferenceSelector<T0, T1> selector) : base(owner, selector) {}

        public override bool IsValid() {
          // OptionalItem is null when several items match, so this holds only for exactly one
          // match; two matches make it invalid.
          return IsNotDefault && OptionalItem != null;
        }
      }

      public sealed class CountedMultiReference : MultiReferenceBase {
        public CountedMultiReference(ObjectBase owner, ReferenceSelector<T0, T1> selector) : base(owner, selector) {}

        public override bool IsValid() {
          // Accepts one or more matches.
          return IsNotDefault && ResolveState() > 0;
        }
      }

      public sealed class PresentMultiReference : MultiReferenceBase {
        public PresentMultiReference(ObjectBase owner, ReferenceSelector<T0, T1> selector) : base(owner, selector) {}

        public override bool IsValid() {
          // Needs only a stored key; the selector is never run.
          return IsNotDefault;
        }
      }
    }
  }

  public abstract partial class SingleReference<T0> : ObjectReference<T0> where T0 : class, ContextBase {
    /// <summary>
    /// Always true for this reference type.
    /// </summary>
    public sealed override bool IsUnset {
      get { return true; }
    }

    public override int SortOrder {
      get { return Value != null ? 1 : 0; }
    }

    public override T0 Target {
      get {
        // Fills an empty slot through the setter so ownership is wired up; when T0 is abstract or
        // CreateDefault returns null, the slot stays empty and base.Target throws the
        // missing-reference error.
        if (Value == null) Target = CreateDefault();
        return base.Target;
      }
      set {
        // Assigning the current instance again must not detach it from this node.
        if (Value == value) return;
        ContextBase item;
        // The new child is removed from any earlier parent before this node claims it through
        // Container.
        if ((item = value) != null) ObjectTreeUtil.DetachFromParent(item);
        if ((item = Value) != null) ((ObjectBase) item).Container = null;
        Value = value;
        if ((item = Value) != null) ((ObjectBase) item).Container = this;
      }
    }

    public TTarget CastTo<TTarget>() where TTarget : class, T0 {
      return Value as TTarget;
    }

    public override void OnAfterLoad() {
      Value?.OnAfterLoad();
    }

    /// <summary>
    /// Clones the source's child rather than sharing it; a context that declines the item leaves
    /// this slot null.
    /// </summary>
    public override void CopyFrom(Child source, PersistenceContext context = null) {
      var value = ((SingleReference<T0>) source).RawValue;
      ContextBase item = value;
      if (item != null) {
        if (context == null || context(item, Element, source)) value = (T0) ObjectTreeUtil.Clone(item, context);
        else value = default(T0);
      }

      Target = value;
    }

    public sealed override void ReadFrom(BinaryReader reader, bool full) {
      Target = reader.ReadBoolean() ? ObjectBase.ReadObject<T0>(reader, full) : null;
    }

    public sealed override bool Equals(Child other) {
      // Only another SingleReference of the same T0 can be equal.
      return other is SingleReference<T0> reference && ValueEquals(reference.Value);
    }

    public sealed override bool ValueEquals(T0 other) {
      return EqualityHelper<ContextBase>.AreEqual(Value, other);
    }

    public bool IsSame(ContextBase item) {
      return Value == item;
    }

    /// <summary>
    /// Walks from item up through its Parent chain and is true when the stored value is item or one
    /// of its ancestors; an empty slot always gives false.
    /// </summary>
    public bool IsInChain(ContextBase item) {
      ContextBase current = Value;
      while (item != null) {
        if (current == item) return true;
        item = item.Parent;
      }

      return false;
    }

    public sealed override ContextBase GetChildAt(int index) {
      // Index 0 is the only slot; any other index gives null.
      return index == 0 ? Value : default(T0);
    }

    public sealed override bool ContainsChild(ContextBase item) {
      return item == Value;
    }

    public sealed override int IndexOfChild(ContextBase item) {
      return Value == item ? 0 : -1;
    }

    public sealed override void RemoveChild(ContextBase item) {
      // Only the current child can be removed; other items are ignored.
      if (Value != item) return;
      ((ObjectBase) item).Container = null;
      Value = null;
    }

    public sealed override void ReplaceChild(ContextBase oldItem, ContextBase newItem) {
      if (Value != oldItem) return;
      ((ObjectBase) oldItem).Container = null;
      // newItem must be a non-null T0: the cast and the Container assignment fail otherwise.
      Value = (T0) newItem;
      ((ObjectBase) newItem).Container = this;
    }

    public sealed override void WriteTo(BinaryWriter writer, int mode) {
      if (Value == null) {
        writer.Write(false);
        return;
      }

      // In mode 2 a non-persistent child is written as absent, so it reads back as null.
      if (mode == 2 && !Value.IsPersistent) {
        writer.Write(false);
        return;
      }

      writer.Write(true);
      Value.WriteTo(writer, mode);
    }

    protected SingleReference(ObjectBase owner) : base(owner) {}

    protected virtual T0 CreateDefault() {
      // Uses the public parameterless constructor; abstract types give null.
      return !typeof(T0).IsAbstract ? Activator.CreateInstance<T0>() : default(T0);
    }

    public sealed class NullableSingleReference : SingleReference<T0> {
      public NullableSingleReference(ObjectBase owner) : base(owner) {}

      public override bool IsValid() {
        return Value != null;
      }
    }

    public sealed class NonCreatingSingleReference : SingleReference<T0> {
      public NonCreatingSingleReference(ObjectBase owner) : base(owner) {}

      public override bool IsValid() {
        return true;
      }

      /// <summary>
      /// Never creates, so Target on an empty slot throws instead.
      /// </summary>
      protected override T0 CreateDefault() {
        return default(T0);
      }
    }
  }

  public abstract partial class ChildCollectionReference<T0, T1> : SingleReference<T0>, IReferenceCollection<T1>, IReferenceHolder, Child, IEquatable<Child>, IPersistenceListener where T0 : class, ContextBase where T1 : class, ContextBase {
    private object resolved;
    private readonly ReferenceSelector<T0, T1> selector;

    public T1 RequiredItem {
      get { return Require<T1>(this, OptionalItem); }
    }

    public T1[] Items {
      get {
        ResolveState();
        return ToArray<T1>(resolved);
      }
    }

    public T1 OptionalItem {
      get {
        ResolveState();
        // NoItems maps to null; otherwise the cache is the single match.
        return resolved != NoItems ? (T1) resolved : default(T1);
      }
    }

    public override void OnAfterLoad() {
      // The owned child is loaded first, then the tracked reference is dropped and the cache
      // cleared.
      base.OnAfterLoad();
      var item = resolved as T1;
      if (item != null) ReferenceTracker.Instance.RemoveReference(Element, item);
      resolved = null;
    }

    /// <summary>
    /// Caches only a unique match: if the selector yields A and B, resolved stays NoItems, nothing
    /// is tracked and the result is 0.
    /// </summary>
    public int ResolveState() {
      if (resolved == null) {
        using (var enumerator = selector(Element, Value).GetEnumerator()) {
          resolved = NoItems;
          if (enumerator.MoveNext()) {
            var first = enumerator.Current;
            if (!enumerator.MoveNext()) {
              resolved = first;
              ReferenceTracker.Instance.AddReference(Element, first);
            }
          }
        }
      }

      return resolved == NoItems ? 0 : 1;
    }

    protected ChildCollectionReference(ObjectBase owner, ReferenceSelector<T0, T1> selector) : base(owner) {
      this.selector = selector;
    }

    public sealed class RequiredChildReference : ChildCollectionReference<T0, T1> {
      public RequiredChildReference(ObjectBase owner, ReferenceSelector<T0, T1> selector) : base(owner, selector) {}

      public override bool IsValid() {
        // Valid when key and match are both absent or both present.
        return IsDefault == (OptionalItem == null);
      }

      protected override T0 CreateDefault() {
        return default(T0);
      }
    }

    public sealed class PresentChildReference : ChildCollectionReference<T0, T1> {
      public PresentChildReference(ObjectBase owner, ReferenceSelector<T0, T1> selector) : base(owner, selector) {}

      public override bool IsValid() {
        // Needs a stored key and exactly one match.
        return IsNotDefault && OptionalItem != null;
      }
    }
  }

  public abstract partial class ObjectReference<T0> : ReferenceNode where T0 : class {
    public T0 Value;

    protected ObjectReference(ObjectBase owner) : base(owner) {}
    public abstract bool ValueEquals(T0 other);

    /// <summary>
    /// An empty slot counts as default, so IsNotDefault implies a value is held.
    /// </summary>
    public sealed override bool IsDefault {
      get { return Value == null; }
    }

    public virtual T0 Target {
      [Export]
      get { return Require<T0>(this, Value); }
      set { Value = value; }
    }

    public T0 RawValue {
      get { return Value; }
    }

    public override void CopyFrom(Child source, PersistenceContext context = null) {
      Value = ((ObjectReference<T0>) source).Value;
    }

    /// <summary>
    /// Two empty references are equal; a set one never equals an empty one; otherwise ValueEquals
    /// decides.
    /// </summary>
    public override bool Equals(Child other) {
      if (!(other is ObjectReference<T0> reference)) return false;
      if (IsDefault && reference.IsDefault) return true;
      return IsNotDefault && reference.IsNotDefault && ValueEquals(reference.Target);
    }

    public bool IsSame(T0 item) {
      return Value == item;
    }

    /// <summary>
    /// Identity comparison, not ValueEquals.
    /// </summary>
    public sealed override bool HasRef(ContextBase item) {
      return Value == item;
    }

    public sealed override bool IsRemovable(ContextBase item) {
      return Value == item;
    }

    public sealed override string ToString() {
      return Value != null ? Value.ToString() : "null";
    }
  }

  public abstract partial class ValueReference<T0> : ReferenceNode where T0 : struct {
    public T0 Value;

    protected ValueReference(ObjectBase owner) : base(owner) {}
    public abstract bool ValueEquals(T0 other);

    /// <summary>
    /// A struct value is never default, and IsValid is always true.
    /// </summary>
    public sealed override bool IsDefault {
      get { return false; }
    }

    public T0 StoredValue {
      get { return Value; }
      set { Value = value; }
    }

    public sealed override bool IsValid() {
      return true;
    }

    public sealed override void CopyFrom(Child source, PersistenceContext context = null) {
      Value = ((ValueReference<T0>) source).StoredValue;
    }

    public sealed override bool Equals(Child other) {
      return other is ValueReference<T0> reference && ValueEquals(reference.StoredValue);
    }

    public sealed override string ToString() {
      return Value.ToString();
    }
  }

  public sealed class EquatableValueReference<T0> : ValueReference<T0> where T0 : struct, IEquatable<T0> {
    public EquatableValueReference(ObjectBase owner) : base(owner) {}

    public override void ReadFrom(BinaryReader reader, bool full) {
      Value = GetSerializer<T0>().Read(reader);
    }

    public override bool ValueEquals(T0 other) {
      return other.Equals(Value);
    }

    public override void WriteTo(BinaryWriter writer, int mode) {
      GetSerializer<T0>().Write(Value, writer);
    }
  }
}
