/// <summary>
/// Reference members under the names the generators use.
/// </summary>
internal abstract partial class ReferenceNode
{
    public abstract partial class ObjectReference<T0>
    {
        /// <summary>
        /// True when the link is set.
        /// </summary>
        public bool IsSet => IsNotDefault;

        /// <summary>
        /// True when the link is not set.
        /// </summary>
        public bool IsEmpty => IsDefault;
    }

    public abstract partial class ClassReference<T0>
    {
        /// <summary>
        /// True when a value is stored.
        /// </summary>
        public bool HasValue => IsNotDefault;
    }

    public abstract partial class ValueReference<T0>
    {
        /// <summary>
        /// The stored value; same as <see cref="StoredValue"/>.
        /// </summary>
        public T0 RawValue => Value;
    }

    public abstract partial class MultiReference<T0, T1>
    {
        /// <summary>
        /// The one object the key resolves to, or null; same as <see cref="ResolvedTarget"/>.
        /// </summary>
        public T1 Resolved => OptionalItem;

        public T1 Definition => OptionalItem;

        public T1 Declaration => OptionalItem;
    }

    public abstract partial class ChildCollectionReference<T0, T1>
    {
        /// <summary>
        /// The object the stored child resolves to, or null; same as <see cref="OptionalItem"/>.
        /// </summary>
        public T1 Container => OptionalItem;

        public T1 Declaration => OptionalItem;

        /// <summary>
        /// The stored child itself, or null.
        /// </summary>
        public T0 Raw => RawValue;
    }
}
