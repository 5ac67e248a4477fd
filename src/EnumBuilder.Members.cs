/// <summary>The short names callers chain on an enum builder.</summary>
internal sealed partial class EnumBuilder
{
    /// <summary>Adds a state and makes it the default, as <see cref="AddMember"/>.</summary>
    public EnumBuilder Add(string name, string displayName) => AddMember(name, displayName);

    public EnumBuilder AddDefault(string name, string displayName) => AddMember(name, displayName);

    /// <summary>Adds a further state; the default stays where it is, as <see cref="EnsureMember"/>.</summary>
    public EnumBuilder AddNext(string name, string displayName) => EnsureMember(name, displayName);

    public EnumBuilder AddState(string name, string displayName) => EnsureMember(name, displayName);

    public EnumBuilder Member(string name, string displayName) => EnsureMember(name, displayName);

    public EnumType BuildEnum() => Build();
}
