internal partial interface IBuilder<T0>
{
    /// <summary>The object the member <paramref name="member"/> of <paramref name="config"/> names.</summary>
    T0 Resolve(ConfigValue config, string member) => BindMember(config, member);
}
