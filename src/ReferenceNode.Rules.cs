using System;

/// <summary>Accessors under the names the translator-analysis rules use.</summary>
internal abstract partial class ReferenceNode
{
    public abstract partial class ValueReference<T0>
    {
        /// <summary>Same as <see cref="StoredValue"/>.</summary>
        public T0 Raw => Value;
    }

    public abstract partial class MultiReference<T0, T1>
    {
        /// <summary>The one object the key resolves to, or null (see <see cref="ResolvedTarget"/>).</summary>
        public T1 Referent => ResolvedTarget;
    }

    public abstract partial class ChildCollectionReference<T0, T1>
    {
        /// <summary>The selected item, or null when none is selected (see <see cref="OptionalItem"/>).</summary>
        public new T1 ValueOrNull => OptionalItem;

        /// <summary>Same as <see cref="OptionalItem"/>.</summary>
        public T1 MemberOrNull => OptionalItem;

        /// <summary>The selected item, which must exist (see <see cref="RequiredItem"/>).</summary>
        public T1 Member => RequiredItem;
    }
}
