/*
 * Names one member of an enum type, with an optional description. Equality and ordering use the
 * name alone, so members that differ only in description count as the same. Writing qualifies the
 * name with its type unless the writer's current type is the owner.
 */
using System;

/// <summary>
/// Represents a name of an enum value.
/// </summary>
internal sealed class EnumMember : NamedMember, IEquatable<EnumMember>, IComparable<EnumMember>
{
    public string Description { get; }
    /// <summary>
    /// Resolves to the owning enum type, or null when the owner is not a config type.
    /// </summary>
    public override ConfigType ResolvedType => EnumType.FromType(this.Owner as ConfigType);
    public int CompareTo(EnumMember other) => StringUtil.Compare(this.Name, other.Name);
    public bool Equals(EnumMember other)
    {
        if ((object)other == (object)this)
            return true;
        else
            if (other == null)
            return false;
        else
            return this.Name == other.Name;
    }
    public override void WriteTo(CodeWriter writer, ScopedSettings opts)
    {
        ConfigType currentScope = ConfigContextExtensions.GetCurrentType(opts);

        if ((object)this.Owner != (object)currentScope)
        {
            writer.Write(this.ExplicitType, opts);
            writer.Write('.', 1);
        }

        writer.Write(this.Name, false);
    }
    internal EnumMember(string name, string description = null)
        : base(name, null, Point.Empty)
    {
        this.Description = description;
    }
}
