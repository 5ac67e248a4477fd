/// <summary>The name under which image configurators read a member value.</summary>
internal partial interface IBinder<T0>
{
    T0 Bind(ConfigValue config, string member) => BindMember(config, member);
}
