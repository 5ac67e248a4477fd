internal abstract partial class ReferenceNode
{
    public abstract partial class ObjectReference<T0>
    {
        /// <summary>
        /// The linked object; same as <see cref="Target"/>.
        /// </summary>
        public T0 aidf
        {
            get { return Target; }
            set { Target = value; }
        }
    }

    public abstract partial class ValueReference<T0>
    {
        /// <summary>
        /// The stored value; same as <see cref="StoredValue"/>.
        /// </summary>
        public T0 aidi
        {
            get { return Value; }
            set { Value = value; }
        }
    }

    public abstract partial class ClassReference<T0>
    {
        /// <summary>
        /// True when the link is set and its value equals <paramref name="other"/>.
        /// </summary>
        public bool Matches(T0 other)
        {
            return Value != null && other != null && Value.Equals(other);
        }

        /// <summary>Same as <see cref="ValueEquals"/> (an attribute's name table asked for a name).</summary>
        public bool Contains(T0 other) => ValueEquals(other);
    }

    public abstract partial class MultiReference<T0, T1>
    {
        /// <summary>
        /// The one object the key resolves to; null when it resolves to none or to several.
        /// </summary>
        public T1 ResolvedTarget => OptionalItem;
    }

    public abstract partial class ChildCollectionReference<T0, T1>
    {
    }

    public abstract partial class ValueReference<T0>
    {
        /// <summary>Same as <see cref="StoredValue"/>.</summary>
        public T0 Data => Value;
    }

    public abstract partial class SingleReference<T0>
    {
        /// <summary>True when a child is stored; unlike <see cref="Target"/>, asking creates none.</summary>
        public bool HasValue => Value != null;

        /// <summary>The stored child, or null; unlike <see cref="Target"/>, asking creates none.</summary>
        public T0 ValueOrNull => Value;
    }

    public abstract partial class MultiReference<T0, T1>
    {
        /// <summary>Same as <see cref="ResolvedTarget"/>: the one object the key resolves to, or null.</summary>
        public T1 TargetOrNull => OptionalItem;
    }

    public abstract partial class ChildCollectionReference<T0, T1>
    {
        /// <summary>The one object the link resolves to, or null; same as <see cref="OptionalItem"/>.</summary>
        public T1 Resolved => OptionalItem;
    }
}
